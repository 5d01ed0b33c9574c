using System.Text.Json.Serialization;

namespace Cydevex.Extensions.Languages;

/// <summary>
/// Iso3166レコード
/// </summary>
/// <remarks>
/// 初期化処理に伴う遅延発生を防ぐため、<see cref="All"/>フィールドは静的コンストラクタ内で初期化されています。<br />
/// このため可読性向上目的の修正はお控えください。
/// </remarks>
[JsonConverter(typeof(Iso3166JsonConverter))]
public sealed record Iso3166(string Code, string Name)
{
    /// <summary>
    /// C# runs every static field initializer before the body of the static constructor, in
    /// whatever order the fields appear in the text. AD through ZW are therefore all assigned
    /// before this body builds All.
    /// </summary>
    static Iso3166()
    {
        // A collection initializer calls Add once per pair, so listing a code twice throws
        // ArgumentException and leaves the type unusable as described above. Each code may appear
        // here only once.
        All = new Dictionary<string, Iso3166>()
        {
            { AD.Code, AD },
            { AE.Code, AE },
            { AF.Code, AF },
            { AG.Code, AG },
            { AI.Code, AI },
            { AL.Code, AL },
            { AM.Code, AM },
            { AO.Code, AO },
            { AQ.Code, AQ },
            { AR.Code, AR },
            { AS.Code, AS },
            { AT.Code, AT },
            { AU.Code, AU },
            { AW.Code, AW },
            { AX.Code, AX },
            { AZ.Code, AZ },
            { BA.Code, BA },
            { BB.Code, BB },
            { BD.Code, BD },
            { BE.Code, BE },
            { BF.Code, BF },
            { BG.Code, BG },
            { BH.Code, BH },
            { BI.Code, BI },
            { BJ.Code, BJ },
            { BL.Code, BL },
            { BM.Code, BM },
            { BN.Code, BN },
            { BO.Code, BO },
            { BQ.Code, BQ },
            { BR.Code, BR },
            { BS.Code, BS },
            { BT.Code, BT },
            { BV.Code, BV },
            { BW.Code, BW },
            { BY.Code, BY },
            { BZ.Code, BZ },
            { CA.Code, CA },
            { CC.Code, CC },
            { CD.Code, CD },
            { CF.Code, CF },
            { CG.Code, CG },
            { CH.Code, CH },
            { CI.Code, CI },
            { CK.Code, CK },
            { CL.Code, CL },
            { CM.Code, CM },
            { CN.Code, CN },
            { CO.Code, CO },
            { CR.Code, CR },
            { CU.Code, CU },
            { CV.Code, CV },
            { CW.Code, CW },
            { CX.Code, CX },
            { CY.Code, CY },
            { CZ.Code, CZ },
            { DE.Code, DE },
            { DJ.Code, DJ },
            { DK.Code, DK },
            { DM.Code, DM },
            { DO.Code, DO },
            { DZ.Code, DZ },
            { EC.Code, EC },
            { EE.Code, EE },
            { EG.Code, EG },
            { EH.Code, EH },
            { ER.Code, ER },
            { ES.Code, ES },
            { ET.Code, ET },
            { FI.Code, FI },
            { FJ.Code, FJ },
            { FK.Code, FK },
            { FM.Code, FM },
            { FO.Code, FO },
            { FR.Code, FR },
            { GA.Code, GA },
            { GB.Code, GB },
            { GD.Code, GD },
            { GE.Code, GE },
            { GF.Code, GF },
            { GG.Code, GG },
            { GH.Code, GH },
            { GI.Code, GI },
            { GL.Code, GL },
            { GM.Code, GM },
            { GN.Code, GN },
            { GP.Code, GP },
            { GQ.Code, GQ },
            { GR.Code, GR },
            { GS.Code, GS },
            { GT.Code, GT },
            { GU.Code, GU },
            { GW.Code, GW },
            { GY.Code, GY },
            { HK.Code, HK },
            { HM.Code, HM },
            { HN.Code, HN },
            { HR.Code, HR },
            { HT.Code, HT },
            { HU.Code, HU },
            { ID.Code, ID },
            { IE.Code, IE },
            { IL.Code, IL },
            { IM.Code, IM },
            { IN.Code, IN },
            { IO.Code, IO },
            { IQ.Code, IQ },
            { IR.Code, IR },
            { IS.Code, IS },
            { IT.Code, IT },
            { JE.Code, JE },
            { JM.Code, JM },
            { JO.Code, JO },
            { JP.Code, JP },
            { KE.Code, KE },
            { KG.Code, KG },
            { KH.Code, KH },
            { KI.Code, KI },
            { KM.Code, KM },
            { KN.Code, KN },
            { KP.Code, KP },
            { KR.Code, KR },
            { KW.Code, KW },
            { KY.Code, KY },
            { KZ.Code, KZ },
            { LA.Code, LA },
            { LB.Code, LB },
            { LC.Code, LC },
            { LI.Code, LI },
            { LK.Code, LK },
            { LR.Code, LR },
            { LS.Code, LS },
            { LT.Code, LT },
            { LU.Code, LU },
            { LV.Code, LV },
            { LY.Code, LY },
            { MA.Code, MA },
            { MC.Code, MC },
            { MD.Code, MD },
            { ME.Code, ME },
            { MF.Code, MF },
            { MG.Code, MG },
            { MH.Code, MH },
            { MK.Code, MK },
            { ML.Code, ML },
            { MM.Code, MM },
            { MN.Code, MN },
            { MO.Code, MO },
            { MP.Code, MP },
            { MQ.Code, MQ },
            { MR.Code, MR },
            { MS.Code, MS },
            { MT.Code, MT },
            { MU.Code, MU },
            { MV.Code, MV },
            { MW.Code, MW },
            { MX.Code, MX },
            { MY.Code, MY },
            { MZ.Code, MZ },
            { NA.Code, NA },
            { NC.Code, NC },
            { NE.Code, NE },
            { NF.Code, NF },
            { NG.Code, NG },
            { NI.Code, NI },
            { NL.Code, NL },
            { NO.Code, NO },
            { NP.Code, NP },
            { NR.Code, NR },
            { NU.Code, NU },
            { NZ.Code, NZ },
            { OM.Code, OM },
            { PA.Code, PA },
            { PE.Code, PE },
            { PF.Code, PF },
            { PG.Code, PG },
            { PH.Code, PH },
            { PK.Code, PK },
            { PL.Code, PL },
            { PM.Code, PM },
            { PN.Code, PN },
            { PR.Code, PR },
            { PS.Code, PS },
            { PT.Code, PT },
            { PW.Code, PW },
            { PY.Code, PY },
            { QA.Code, QA },
            { RE.Code, RE },
            { RO.Code, RO },
            { RS.Code, RS },
            { RU.Code, RU },
            { RW.Code, RW },
            { SA.Code, SA },
            { SB.Code, SB },
            { SC.Code, SC },
            { SD.Code, SD },
            { SE.Code, SE },
            { SG.Code, SG },
            { SH.Code, SH },
            { SI.Code, SI },
            { SJ.Code, SJ },
            { SK.Code, SK },
            { SL.Code, SL },
            { SM.Code, SM },
            { SN.Code, SN },
            { SO.Code, SO },
            { SR.Code, SR },
            { SS.Code, SS },
            { ST.Code, ST },
            { SV.Code, SV },
            { SX.Code, SX },
            { SY.Code, SY },
            { SZ.Code, SZ },
            { TC.Code, TC },
            { TD.Code, TD },
            { TF.Code, TF },
            { TG.Code, TG },
            { TH.Code, TH },
            { TJ.Code, TJ },
            { TK.Code, TK },
            { TL.Code, TL },
            { TM.Code, TM },
            { TN.Code, TN },
            { TO.Code, TO },
            { TR.Code, TR },
            { TT.Code, TT },
            { TV.Code, TV },
            { TW.Code, TW },
            { TZ.Code, TZ },
            { UA.Code, UA },
            { UG.Code, UG },
            { UM.Code, UM },
            { US.Code, US },
            { UY.Code, UY },
            { UZ.Code, UZ },
            { VA.Code, VA },
            { VC.Code, VC },
            { VE.Code, VE },
            { VG.Code, VG },
            { VI.Code, VI },
            { VN.Code, VN },
            { VU.Code, VU },
            { WF.Code, WF },
            { WS.Code, WS },
            { YE.Code, YE },
            { YT.Code, YT },
            { ZA.Code, ZA },
            { ZM.Code, ZM },
            { ZW.Code, ZW }
        };
    }

    /// <inheritdoc />
    [JsonIgnore]
    public static IReadOnlyDictionary<string, Iso3166> All { get; }

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AD = new(nameof(AD), "アンドラ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AE = new(nameof(AE), "アラブ首長国連邦");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AF = new(nameof(AF), "アフガニスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AG = new(nameof(AG), "アンティグア・バーブーダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AI = new(nameof(AI), "アンギラ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AL = new(nameof(AL), "アルバニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AM = new(nameof(AM), "アルメニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AO = new(nameof(AO), "アンゴラ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AQ = new(nameof(AQ), "南極");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AR = new(nameof(AR), "アルゼンチン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AS = new(nameof(AS), "アメリカ領サモア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AT = new(nameof(AT), "オーストリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AU = new(nameof(AU), "オーストラリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AW = new(nameof(AW), "アルバ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AX = new(nameof(AX), "オーランド諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 AZ = new(nameof(AZ), "アゼルバイジャン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BA = new(nameof(BA), "ボスニア・ヘルツェゴビナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BB = new(nameof(BB), "バルバドス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BD = new(nameof(BD), "バングラデシュ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BE = new(nameof(BE), "ベルギー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BF = new(nameof(BF), "ブルキナファソ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BG = new(nameof(BG), "ブルガリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BH = new(nameof(BH), "バーレーン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BI = new(nameof(BI), "ブルンジ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BJ = new(nameof(BJ), "ベナン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BL = new(nameof(BL), "サン・バルテルミー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BM = new(nameof(BM), "バミューダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BN = new(nameof(BN), "ブルネイ・ダルサラーム");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BO = new(nameof(BO), "ボリビア多民族国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BQ = new(nameof(BQ), "ボネール、シント・ユースタティウスおよびサバ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BR = new(nameof(BR), "ブラジル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BS = new(nameof(BS), "バハマ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BT = new(nameof(BT), "ブータン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BV = new(nameof(BV), "ブーベ島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BW = new(nameof(BW), "ボツワナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BY = new(nameof(BY), "ベラルーシ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 BZ = new(nameof(BZ), "ベリーズ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CA = new(nameof(CA), "カナダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CC = new(nameof(CC), "ココス（キーリング）諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CD = new(nameof(CD), "コンゴ民主共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CF = new(nameof(CF), "中央アフリカ共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CG = new(nameof(CG), "コンゴ共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CH = new(nameof(CH), "スイス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CI = new(nameof(CI), "コートジボワール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CK = new(nameof(CK), "クック諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CL = new(nameof(CL), "チリ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CM = new(nameof(CM), "カメルーン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CN = new(nameof(CN), "中華人民共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CO = new(nameof(CO), "コロンビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CR = new(nameof(CR), "コスタリカ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CU = new(nameof(CU), "キューバ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CV = new(nameof(CV), "カーボベルデ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CW = new(nameof(CW), "キュラソー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CX = new(nameof(CX), "クリスマス島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CY = new(nameof(CY), "キプロス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 CZ = new(nameof(CZ), "チェコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DE = new(nameof(DE), "ドイツ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DJ = new(nameof(DJ), "ジブチ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DK = new(nameof(DK), "デンマーク");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DM = new(nameof(DM), "ドミニカ国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DO = new(nameof(DO), "ドミニカ共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 DZ = new(nameof(DZ), "アルジェリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 EC = new(nameof(EC), "エクアドル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 EE = new(nameof(EE), "エストニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 EG = new(nameof(EG), "エジプト");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 EH = new(nameof(EH), "西サハラ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ER = new(nameof(ER), "エリトリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ES = new(nameof(ES), "スペイン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ET = new(nameof(ET), "エチオピア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FI = new(nameof(FI), "フィンランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FJ = new(nameof(FJ), "フィジー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FK = new(nameof(FK), "フォークランド（マルビナス）諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FM = new(nameof(FM), "ミクロネシア連邦");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FO = new(nameof(FO), "フェロー諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 FR = new(nameof(FR), "フランス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GA = new(nameof(GA), "ガボン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GB = new(nameof(GB), "イギリス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GD = new(nameof(GD), "グレナダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GE = new(nameof(GE), "ジョージア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GF = new(nameof(GF), "フランス領ギアナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GG = new(nameof(GG), "ガーンジー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GH = new(nameof(GH), "ガーナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GI = new(nameof(GI), "ジブラルタル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GL = new(nameof(GL), "グリーンランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GM = new(nameof(GM), "ガンビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GN = new(nameof(GN), "ギニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GP = new(nameof(GP), "グアドループ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GQ = new(nameof(GQ), "赤道ギニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GR = new(nameof(GR), "ギリシャ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GS = new(nameof(GS), "サウスジョージア・サウスサンドウィッチ諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GT = new(nameof(GT), "グアテマラ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GU = new(nameof(GU), "グアム");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GW = new(nameof(GW), "ギニアビサウ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 GY = new(nameof(GY), "ガイアナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HK = new(nameof(HK), "香港");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HM = new(nameof(HM), "ハード島とマクドナルド諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HN = new(nameof(HN), "ホンジュラス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HR = new(nameof(HR), "クロアチア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HT = new(nameof(HT), "ハイチ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 HU = new(nameof(HU), "ハンガリー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ID = new(nameof(ID), "インドネシア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IE = new(nameof(IE), "アイルランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IL = new(nameof(IL), "イスラエル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IM = new(nameof(IM), "マン島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IN = new(nameof(IN), "インド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IO = new(nameof(IO), "イギリス領インド洋地域");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IQ = new(nameof(IQ), "イラク");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IR = new(nameof(IR), "イラン・イスラム共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IS = new(nameof(IS), "アイスランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 IT = new(nameof(IT), "イタリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 JE = new(nameof(JE), "ジャージー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 JM = new(nameof(JM), "ジャマイカ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 JO = new(nameof(JO), "ヨルダン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 JP = new(nameof(JP), "日本");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KE = new(nameof(KE), "ケニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KG = new(nameof(KG), "キルギス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KH = new(nameof(KH), "カンボジア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KI = new(nameof(KI), "キリバス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KM = new(nameof(KM), "コモロ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KN = new(nameof(KN), "セントクリストファー・ネイビス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KP = new(nameof(KP), "朝鮮民主主義人民共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KR = new(nameof(KR), "大韓民国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KW = new(nameof(KW), "クウェート");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KY = new(nameof(KY), "ケイマン諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 KZ = new(nameof(KZ), "カザフスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LA = new(nameof(LA), "ラオス人民民主共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LB = new(nameof(LB), "レバノン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LC = new(nameof(LC), "セントルシア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LI = new(nameof(LI), "リヒテンシュタイン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LK = new(nameof(LK), "スリランカ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LR = new(nameof(LR), "リベリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LS = new(nameof(LS), "レソト");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LT = new(nameof(LT), "リトアニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LU = new(nameof(LU), "ルクセンブルク");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LV = new(nameof(LV), "ラトビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 LY = new(nameof(LY), "リビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MA = new(nameof(MA), "モロッコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MC = new(nameof(MC), "モナコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MD = new(nameof(MD), "モルドバ共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ME = new(nameof(ME), "モンテネグロ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MF = new(nameof(MF), "サン・マルタン（フランス領）");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MG = new(nameof(MG), "マダガスカル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MH = new(nameof(MH), "マーシャル諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MK = new(nameof(MK), "北マケドニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ML = new(nameof(ML), "マリ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MM = new(nameof(MM), "ミャンマー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MN = new(nameof(MN), "モンゴル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MO = new(nameof(MO), "マカオ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MP = new(nameof(MP), "北マリアナ諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MQ = new(nameof(MQ), "マルティニーク");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MR = new(nameof(MR), "モーリタニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MS = new(nameof(MS), "モントセラト");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MT = new(nameof(MT), "マルタ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MU = new(nameof(MU), "モーリシャス");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MV = new(nameof(MV), "モルディブ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MW = new(nameof(MW), "マラウイ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MX = new(nameof(MX), "メキシコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MY = new(nameof(MY), "マレーシア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 MZ = new(nameof(MZ), "モザンビーク");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NA = new(nameof(NA), "ナミビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NC = new(nameof(NC), "ニューカレドニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NE = new(nameof(NE), "ニジェール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NF = new(nameof(NF), "ノーフォーク島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NG = new(nameof(NG), "ナイジェリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NI = new(nameof(NI), "ニカラグア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NL = new(nameof(NL), "オランダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NO = new(nameof(NO), "ノルウェー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NP = new(nameof(NP), "ネパール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NR = new(nameof(NR), "ナウル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NU = new(nameof(NU), "ニウエ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 NZ = new(nameof(NZ), "ニュージーランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 OM = new(nameof(OM), "オマーン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PA = new(nameof(PA), "パナマ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PE = new(nameof(PE), "ペルー");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PF = new(nameof(PF), "フランス領ポリネシア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PG = new(nameof(PG), "パプアニューギニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PH = new(nameof(PH), "フィリピン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PK = new(nameof(PK), "パキスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PL = new(nameof(PL), "ポーランド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PM = new(nameof(PM), "サンピエール島・ミクロン島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PN = new(nameof(PN), "ピトケアン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PR = new(nameof(PR), "プエルトリコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PS = new(nameof(PS), "パレスチナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PT = new(nameof(PT), "ポルトガル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PW = new(nameof(PW), "パラオ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 PY = new(nameof(PY), "パラグアイ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 QA = new(nameof(QA), "カタール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 RE = new(nameof(RE), "レユニオン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 RO = new(nameof(RO), "ルーマニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 RS = new(nameof(RS), "セルビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 RU = new(nameof(RU), "ロシア連邦");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 RW = new(nameof(RW), "ルワンダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SA = new(nameof(SA), "サウジアラビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SB = new(nameof(SB), "ソロモン諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SC = new(nameof(SC), "セーシェル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SD = new(nameof(SD), "スーダン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SE = new(nameof(SE), "スウェーデン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SG = new(nameof(SG), "シンガポール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SH = new(nameof(SH), "セントヘレナ・アセンションおよびトリスタンダクーニャ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SI = new(nameof(SI), "スロベニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SJ = new(nameof(SJ), "スヴァールバル諸島およびヤンマイエン島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SK = new(nameof(SK), "スロバキア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SL = new(nameof(SL), "シエラレオネ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SM = new(nameof(SM), "サンマリノ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SN = new(nameof(SN), "セネガル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SO = new(nameof(SO), "ソマリア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SR = new(nameof(SR), "スリナム");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SS = new(nameof(SS), "南スーダン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ST = new(nameof(ST), "サントメ・プリンシペ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SV = new(nameof(SV), "エルサルバドル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SX = new(nameof(SX), "シント・マールテン（オランダ領）");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SY = new(nameof(SY), "シリア・アラブ共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 SZ = new(nameof(SZ), "エスワティニ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TC = new(nameof(TC), "タークス・カイコス諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TD = new(nameof(TD), "チャド");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TF = new(nameof(TF), "フランス領南方・南極地域");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TG = new(nameof(TG), "トーゴ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TH = new(nameof(TH), "タイ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TJ = new(nameof(TJ), "タジキスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TK = new(nameof(TK), "トケラウ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TL = new(nameof(TL), "東ティモール");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TM = new(nameof(TM), "トルクメニスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TN = new(nameof(TN), "チュニジア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TO = new(nameof(TO), "トンガ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TR = new(nameof(TR), "トルコ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TT = new(nameof(TT), "トリニダード・トバゴ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TV = new(nameof(TV), "ツバル");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TW = new(nameof(TW), "台湾");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 TZ = new(nameof(TZ), "タンザニア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 UA = new(nameof(UA), "ウクライナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 UG = new(nameof(UG), "ウガンダ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 UM = new(nameof(UM), "合衆国領有小離島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 US = new(nameof(US), "アメリカ合衆国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 UY = new(nameof(UY), "ウルグアイ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 UZ = new(nameof(UZ), "ウズベキスタン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VA = new(nameof(VA), "バチカン市国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VC = new(nameof(VC), "セントビンセントおよびグレナディーン諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VE = new(nameof(VE), "ベネズエラ・ボリバル共和国");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VG = new(nameof(VG), "イギリス領ヴァージン諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VI = new(nameof(VI), "アメリカ領ヴァージン諸島");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VN = new(nameof(VN), "ベトナム");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 VU = new(nameof(VU), "バヌアツ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 WF = new(nameof(WF), "ウォリス・フツナ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 WS = new(nameof(WS), "サモア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 YE = new(nameof(YE), "イエメン");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 YT = new(nameof(YT), "マヨット");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ZA = new(nameof(ZA), "南アフリカ");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ZM = new(nameof(ZM), "ザンビア");

    /// <summary>
    /// 行政区画=>英数字コード
    /// </summary>
    /// <see href="https://ja.wikipedia.org/wiki/ISO_3166-1"/>
    public static Iso3166 ZW = new(nameof(ZW), "ジンバブエ");
}
