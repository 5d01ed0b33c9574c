using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.Text.Kanjis;

/// <summary>
/// Kanji tables: the school grades follow the allocation table of the 2020 course of study; the
/// JLPT levels follow the old four-level test lists (N5 = level 4, N4 = level 3, N1 = level 1), and
/// old level 2 is split into its kanji taught at school (N3) and the rest (N2). Both are taken from
/// KANJIDIC2 (EDRDG, CC BY-SA 4.0).
/// </summary>
public static class Kanji
{
    /// <summary>
    /// True for a char of the CJK ideograph blocks (Extension A, Unified, Compatibility).
    /// </summary>
    public static bool IsKanji(ref char c)
    {
        return c is >= '\u3400' and <= '\u4DBF' or >= '\u4E00' and <= '\u9FFF' or >= '\uF900' and <= '\uFAFF';
    }

    /// <summary>
    /// True when the text holds a kanji that a reader of the given level is not expected to know.
    /// Each level also knows the kanji of the easier levels; with None every kanji is unreadable.
    /// </summary>
    public static bool ContainsUnreadableKanji(StringSegment text, ReaderKanjiLevel level)
    {
        var readable = GetReadableKanji(level);
        foreach (var c in text.AsSpan())
        {
            var ch = c;
            if (IsKanji(ref ch) && !readable.Any(x => x.Contains(ch)))
            {
                return true;
            }
        }

        return false;
    }

    private static char[][] GetReadableKanji(ReaderKanjiLevel level) => level switch
    {
        ReaderKanjiLevel.JlptN5 => [JlptN5],
        ReaderKanjiLevel.JlptN4 => [JlptN5, JlptN4],
        ReaderKanjiLevel.JlptN3 => [JlptN5, JlptN4, JlptN3],
        ReaderKanjiLevel.JlptN2 => [JlptN5, JlptN4, JlptN3, JlptN2],
        ReaderKanjiLevel.JlptN1 => [JlptN5, JlptN4, JlptN3, JlptN2, JlptN1],
        ReaderKanjiLevel.KyoikuKanjiFirstGrade => [FirstGrade],
        ReaderKanjiLevel.KyoikuKanjiSecondGrade => [FirstGrade, SecondGrade],
        ReaderKanjiLevel.KyoikuKanjiThirdGrade => [FirstGrade, SecondGrade, ThirdGrade],
        ReaderKanjiLevel.KyoikuKanjiFourthGrade => [FirstGrade, SecondGrade, ThirdGrade, FourthGrade],
        ReaderKanjiLevel.KyoikuKanjiFifthGrade => [FirstGrade, SecondGrade, ThirdGrade, FourthGrade, FifthGrade],
        ReaderKanjiLevel.KyoikuKanjiSixthGrad6 => [FirstGrade, SecondGrade, ThirdGrade, FourthGrade, FifthGrade, SixthGrade],
        _ => [],
    };

    /// <summary>
    /// 小学校一年生
    /// </summary>
    public static readonly char[] FirstGrade =
        ("一右雨円王音下火花貝学気休玉金九空月犬見五口校左三山四子糸字耳七車手十出女小上森人水正生青石赤先千川"
       + "早草足村大男竹中虫町天田土二日入年白八百文本名木目夕立力林六").ToCharArray();

    /// <summary>
    /// 小学校二年生
    /// </summary>
    public static readonly char[] SecondGrade =
        ("引羽雲園遠黄何夏家科歌画会回海絵外角楽活間丸岩顔帰汽記弓牛魚京強教近兄形計元原言古戸午後語交光公工広"
       + "考行高合国黒今才細作算姉市思止紙寺時自室社弱首秋週春書少場色食心新親図数星晴声西切雪線船前組走多太体"
       + "台谷知地池茶昼朝長鳥直通弟店点電冬刀東当答頭同道読内南肉馬買売麦半番父風分聞米歩母方北妹毎万明鳴毛門"
       + "夜野矢友曜用来理里話").ToCharArray();

    /// <summary>
    /// 小学校三年生
    /// </summary>
    public static readonly char[] ThirdGrade =
        ("悪安暗委意医育員飲院運泳駅央横屋温化荷界開階寒感漢館岸期起客宮急球究級去橋業局曲銀区苦具君係軽決血研"
       + "県庫湖向幸港号根祭坂皿仕使始指死詩歯事持次式実写者主取守酒受州拾終習集住重宿所暑助勝商昭消章乗植深申"
       + "真神身進世整昔全想相送息速族他打対待代第題炭短談着柱注丁帳調追定庭笛鉄転登都度島投湯等豆動童農波配倍"
       + "箱畑発反板悲皮美鼻筆氷表病秒品負部服福物平返勉放味命面問役薬油有由遊予様洋羊葉陽落流旅両緑礼列練路和").ToCharArray();

    /// <summary>
    /// 小学校四年生
    /// </summary>
    public static readonly char[] FourthGrade =
        ("愛案以位衣井茨印栄英塩岡沖億加果課貨芽賀改械害街各覚潟完官管観関願器岐希旗機季議求泣給挙漁競共協鏡極"
       + "熊訓群軍郡径景芸欠結健建験固候功好康香佐差最菜材阪崎埼昨刷察札参散産残司氏試児滋治辞鹿失借種周祝順初"
       + "唱松焼照省笑城信臣成清静席積折節説戦浅選然倉巣争側束続卒孫帯隊達単置仲兆低底的典伝徒努灯働徳特栃奈縄"
       + "熱念敗梅博飯飛必媛標票不付夫富府阜副兵別変辺便包法望牧末満未民無約勇要養浴利梨陸料良量輪類令例冷連労"
       + "老録").ToCharArray();

    /// <summary>
    /// 小学校五年生
    /// </summary>
    public static readonly char[] FifthGrade =
        ("圧囲易移因営永衛液益演往応仮価可河過解快格確額刊幹慣眼喜基寄紀規技義逆久救旧居許境興均禁句型経潔件検"
       + "険減現限個故護効厚構耕航講鉱告混査再妻採災際在罪財桜殺雑賛酸史士師志支枝資飼似示識質舎謝授修術述準序"
       + "招証象賞常情条状織職制勢性政精製税績責接設絶祖素総像増造則測属損態貸団断築貯張停提程適統堂導銅得毒独"
       + "任燃能破判版犯比肥費非備評貧婦布武復複仏粉編弁保墓報豊暴貿防脈務夢迷綿輸余容率略留領歴").ToCharArray();

    /// <summary>
    /// 小学校六年生
    /// </summary>
    public static readonly char[] SixthGrade =
        ("異胃遺域宇映延沿恩我灰拡閣革割株巻干看簡危揮机貴疑吸供胸郷勤筋敬系警劇激穴券憲権絹厳源呼己誤后孝皇紅"
       + "鋼降刻穀骨困砂座済裁策冊蚕姿私至視詞誌磁射捨尺若樹収宗就衆従縦縮熟純処署諸除傷将承障蒸針仁垂推寸盛聖"
       + "誠舌宣専泉洗染銭善創奏層操窓装臓蔵存尊退宅担探誕暖段値宙忠著庁潮腸頂賃痛敵展党糖討届難乳認納脳派俳拝"
       + "背肺班晩否批秘俵腹奮並閉陛片補暮宝訪亡忘棒枚幕密盟模訳優郵預幼欲翌乱卵覧裏律臨朗論").ToCharArray();

    /// <summary>
    /// 日本語能力試験N1
    /// </summary>
    public static readonly char[] JlptN1 =
        ("亜阿哀葵茜握渥旭梓扱絢綾鮎杏伊威尉惟慰為維緯遺井亥郁磯壱逸稲芋允姻胤陰隠韻卯丑渦唄浦叡影瑛衛詠疫益悦"
       + "謁閲宴援沿炎猿縁艶苑鉛於凹往旺殴翁沖憶乙卸恩穏伽佳嘉嫁寡暇架禍稼箇茄華霞蚊我芽賀雅餓塊壊怪悔懐戒拐魁"
       + "凱劾慨概涯街該馨垣嚇核殻獲穫郭閣隔岳掛潟喝括渇滑褐轄且叶樺株鎌茅刈侃冠勘勧喚堪寛幹患憾敢棺款歓監緩缶"
       + "肝艦莞貫還鑑閑陥巌眼頑企伎奇嬉岐幾忌揮旗既棋棄毅汽稀紀貴軌輝飢騎鬼亀偽儀宜戯擬欺犠義誼菊鞠吉橘却脚虐"
       + "丘及宮弓朽窮糾拒拠挙虚距亨享凶匡喬峡恭狂矯脅興郷鏡響驚仰凝尭暁桐錦斤欣欽琴筋緊芹菌衿襟謹吟句玖矩駆駒"
       + "愚虞遇屈熊栗繰桑勲薫郡袈刑啓圭契径慶慧憩掲携桂渓系継茎蛍鶏鯨撃激傑潔穴倹兼剣圏堅嫌憲懸拳献絹謙遣顕厳"
       + "幻弦源玄絃孤己弧胡虎誇顧鼓伍呉吾娯悟梧瑚碁護鯉侯倖功后坑孔孝宏巧弘恒慌抗拘控攻昂晃江洪浩溝甲皇稿紘絞"
       + "綱衡貢購酵鋼項鴻剛拷豪克穀酷獄墾恨懇昆紺魂佐唆嵯沙瑳詐鎖裟債催哉宰彩栽災采砕斎裁載剤冴崎削搾朔策索錯"
       + "桜笹撮擦皐傘惨桟燦蚕酸暫嗣士姿施旨氏祉紫肢至視詩諮賜雌飼侍慈滋爾璽磁蒔汐鹿軸執漆疾偲芝舎射赦斜煮紗謝"
       + "遮蛇邪勺尺爵酌釈寂朱殊狩珠趣儒寿樹需囚宗就愁洲秀臭衆襲酬醜充従汁渋獣縦銃叔淑縮粛塾熟俊峻瞬竣舜駿准循"
       + "旬殉淳潤盾巡遵醇曙渚庶叙序徐恕傷償匠升唱奨宵尚庄彰抄掌捷昌昭晶松梢沼渉焦症硝礁祥称粧肖菖蕉衝訟証詔詳"
       + "鐘障丈丞冗剰壌嬢浄穣譲醸錠嘱飾殖織辱侵唇娠審慎振晋榛浸秦紳薪診仁刃尋甚尽迅陣須酢垂帥推炊睡粋翠衰遂酔"
       + "錘随瑞髄崇嵩枢雛据杉澄寸瀬畝是征牲盛聖誠誓請逝斉隻惜斥析籍跡碩拙摂窃舌仙宣扇栓染潜旋繊薦践遷銭銑鮮漸"
       + "禅繕塑措疎礎租粗素訴阻僧創倉喪壮奏爽惣挿曹巣槽綜聡荘葬蒼藻遭霜騒促即俗属賊汰堕妥惰駄耐怠態泰滞胎逮隊"
       + "黛鯛鷹滝卓啄択拓沢琢託濁諾只但辰奪脱巽棚丹嘆旦淡端胆誕鍛壇弾檀智痴稚致蓄逐秩窒嫡忠抽衷鋳猪丁帳弔彫徴"
       + "懲挑暢潮眺聴脹腸蝶跳勅朕鎮陳津墜椎塚槻漬蔦椿坪紬釣鶴亭偵貞呈堤帝廷悌抵提汀禎締艇訂逓邸摘敵笛哲徹撤迭"
       + "典添吐斗杜奴刀唐悼搭桃棟痘糖統藤討謄豆踏透陶騰闘憧洞瞳胴峠匿徳督篤凸寅酉屯惇敦豚奈那凪捺縄楠尼弐虹如"
       + "尿妊忍寧粘乃之納巴把覇派婆俳廃排肺輩培媒梅賠陪萩伯博拍舶迫漠縛肇鉢伐罰閥鳩隼伴帆搬班畔繁藩範煩頒盤蛮"
       + "卑妃扉披斐泌碑秘緋罷肥避尾微眉柊彦姫媛俵彪漂票描苗彬浜賓頻敏瓶扶敷腐芙譜賦赴附侮楓蕗伏覆噴墳憤奮紛雰"
       + "丙併塀幣弊柄陛癖碧偏遍弁舗甫輔穂墓慕簿倣俸奉峰崩朋泡砲縫胞芳萌褒邦飽鳳鵬乏傍剖妨房某冒紡肪膨謀僕墨撲"
       + "朴牧睦没堀奔翻凡盆摩魔麻槙幕膜柾亦又抹繭麿慢漫魅巳岬密稔脈妙矛霧椋婿盟銘滅免模茂妄孟猛盲網耗黙紋匁也"
       + "冶耶弥矢厄訳躍靖柳愉癒諭唯佑宥幽悠憂柚湧猶祐裕誘邑雄融誉庸揚揺擁楊窯羊耀蓉謡遥養抑翼羅裸雷酪嵐欄濫藍"
       + "蘭覧吏履李梨璃痢里離琉硫隆竜慮虜亮僚凌寮猟瞭稜糧諒遼陵倫厘琳臨隣麟瑠塁累伶励嶺怜玲鈴隷霊麗暦劣烈裂廉"
       + "蓮錬呂炉露廊朗楼浪漏郎禄倭賄惑枠亘侑勁奎崚彗昴晏晨晟暉栞椰毬洸洵滉漱澪燎燿瑶皓眸笙綺綸翔脩茉莉菫詢諄"
       + "赳迪頌颯黎凜熙").ToCharArray();

    /// <summary>
    /// 日本語能力試験N2
    /// </summary>
    public static readonly char[] JlptN2 =
        ("依偉違鋭越煙汚奥押欧菓介皆較乾換汗環甘含祈喫詰巨叫恐挟況狭偶隅掘靴傾恵迎肩賢軒枯雇互御更硬肯荒郊腰込"
       + "婚歳咲伺刺脂湿舟柔緒召床昇紹畳触伸寝辛震吹姓占双捜掃燥憎贈替袋濯恥遅畜駐超沈珍泥滴殿塗渡途怒倒凍塔盗"
       + "筒到逃突曇鈍軟猫悩濃杯泊薄爆肌髪抜般販彼疲被匹怖普浮符膚舞封幅払沸壁捕募抱坊帽忙磨埋眠娘戻与溶踊頼絡"
       + "粒了涼療涙零齢恋湾腕").ToCharArray();

    /// <summary>
    /// 日本語能力試験N3
    /// </summary>
    public static readonly char[] JlptN3 =
        ("愛圧案位囲委易異移胃衣域育印因宇羽雲営栄永泳液園延演塩央応横王黄億温化仮価加可科果河荷課貨過解快改械"
       + "灰絵階貝害各拡格確覚角革額割活刊巻完官干感慣看管簡観関丸岸岩願危喜器基寄希机期機季規記技疑議客逆久吸"
       + "救求泣球級給旧居許漁供競共協境橋胸局曲極玉勤均禁苦具君訓群軍係型形敬景経警芸劇欠決結血件健券検権険原"
       + "減現限個呼固庫戸故湖誤交候公効厚向幸康構港紅耕航講鉱降香号刻告骨困根混差査砂座再最妻才採済祭細際在材"
       + "罪財坂昨冊刷察札殺雑皿参散算賛残司史師志指支枝糸詞誌資歯似児寺次治示辞式識失実捨若取守種酒受授収周州"
       + "修拾宿祝術述準純順処初署諸助除勝商将承招消焼照省章笑象賞城常情条状蒸植職信深申神臣身針数制勢性成政整"
       + "星晴清精製静税席昔石積績責接折設節雪絶専戦泉浅線船選善然全祖組層想操争相窓総草装像増臓蔵造側則息束測"
       + "速続卒存孫尊損他打対帯退第宅達谷単担探炭団断暖段談値置築竹仲宙柱虫著貯兆庁張調頂直賃追痛停定底庭程的"
       + "適鉄展点伝徒登努党島投湯灯当等導童銅得毒独届内難乳任認熱念燃能脳農波破馬拝敗背配倍麦箱畑判反板版犯晩"
       + "番否悲批比皮費非飛備美鼻必筆標氷表評秒貧付夫婦富布府負武部副復福腹複仏粉兵平並閉米変片編辺返保補暮包"
       + "報宝放法訪豊亡忘暴望棒貿防枚末満未務夢無命迷鳴綿面毛役約油輸優勇由遊郵予余預幼容様葉要陽欲浴翌落乱卵"
       + "利裏陸律率略流留両良量領緑輪類令例冷礼歴列練連路労老録論和").ToCharArray();

    /// <summary>
    /// 日本語能力試験N4
    /// </summary>
    public static readonly char[] JlptN4 =
        ("悪暗以意医員引院運映英遠屋音夏家歌画回海界開楽寒漢館顔帰起急究牛去京強教業近銀区兄計軽建犬研県験元光"
       + "好工広考合黒菜作産仕使始姉市思止死私紙試事字持自室質写者借弱主首秋終習集住重春所暑乗場色心森真親進図"
       + "世正声青赤切説洗早走送族村太体待貸代台題短知地池茶着昼注朝町鳥通低弟転田都度冬答頭働動同堂特肉売発飯"
       + "病品不風服物文別便勉歩方妹味民明問門夜野薬有夕曜洋用理旅料力林").ToCharArray();

    /// <summary>
    /// 日本語能力試験N5
    /// </summary>
    public static readonly char[] JlptN5 =
        ("安一飲右雨駅円下何火花会外学間気休魚金九空月見言古五午後語口校行高国今左三山四子時耳七社車手週十出書"
       + "女小少上食新人水生西先千川前足多大男中長天店電土東道読南二日入年買白八半百父分聞母北本毎万名木目友来"
       + "立六話").ToCharArray();
}
