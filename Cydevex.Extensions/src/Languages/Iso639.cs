/*
 * Holds a fixed table of language entries, each carrying a two-letter code where one exists, the
 * two three-letter variants, an English description and a Japanese name. Every entry is a static
 * property built through one of three constructors that spread a shorter argument list over the
 * seven positional fields. The entries are then gathered into All, a dictionary keyed by each code
 * an entry has. Find resolves caller input against that table in fixed passes: exact key, exact
 * Name, code prefix, then Name containment. IsKnown checks a record's Code against the same keys.
 */
#region

using System.Text.Json.Serialization;

#endregion

namespace Cydevex.Extensions.Languages;

/// <summary>
///     ISO639言語リスト
/// </summary>
[JsonConverter(typeof(Iso639JsonConverter))]
public sealed record Iso639(string Code, string Name, string Part1, string Part2T, string Part2B, string Description,
    string JapaneseDescription)
{
    /// <summary>
    /// Two-letter entries. The Japanese name comes before the English description here, the reverse
    /// of the four-argument form. Code and Part1 both get the two-letter code and Name gets the
    /// Japanese name. For example, en gives Code "en", Name "英語", Part1 "en", Part2T and Part2B
    /// "eng", Description "English" and JapaneseDescription "英語".
    /// </summary>
    public Iso639(string Part1, string Part2T, string Part2B, string JapaneseDescription, string Description) : this(
        Part1, JapaneseDescription, Part1, Part2T, Part2B, Description, JapaneseDescription)
    {
    }

    /// <summary>
    /// Entries that have only three-letter codes. Code is Part2T and Part1 stays empty. Name is
    /// taken from the fourth argument, which in this form comes after the English description.
    /// </summary>
    public Iso639(string Part2T, string Part2B, string Description, string JapaneseDescription) : this(Part2T,
        JapaneseDescription, "", Part2T, Part2B, Description, JapaneseDescription)
    {
    }

    /// <summary>
    /// A bare code and name. The name also fills JapaneseDescription, and every other field is
    /// empty. Find's partial code pass only looks at Code, so entries built this way can still be
    /// found by their code.
    /// </summary>
    public Iso639(string code, string name) : this(code, name, "", "", "", "", name)
    {
    }

    /// <summary>
    /// Code is empty and this entry is not in All, so IsKnown is false for it and Find never
    /// returns it. An empty Code would otherwise match any search string that is empty or starts
    /// with a separator during the partial pass.
    /// </summary>
    [JsonIgnore] public static Iso639 Empty { get; } = new("", "", "", "", "", "", "");
    /// <summary>
    /// Declaring an entry here does not make it known or searchable. It also needs a key in All,
    /// and its three-letter codes need keys too if they should resolve.
    /// </summary>
    [JsonIgnore] public static Iso639 aa { get; } = new("aa", "aar", "aar", "アファル語", "Afar");
    /// <summary>
    /// Part2T and Part2B are equal here, so All gets only "ab" and "abk" for this entry.
    /// Find("abk", "") returns it from the exact key pass. Find("abk-XX", "") does not, because the
    /// prefix pass compares "abk" with Code "ab", not with the keys.
    /// </summary>
    [JsonIgnore] public static Iso639 ab { get; } = new("ab", "abk", "abk", "アブハズ語", "Abkhazian");
    [JsonIgnore] public static Iso639 af { get; } = new("af", "afr", "afr", "アフリカーンス語", "Afrikaans");
    [JsonIgnore] public static Iso639 ak { get; } = new("ak", "aka", "aka", "アカン語", "Akan");
    /// <summary>
    /// Part2T "sqi" differs from Part2B "alb", so this entry sits under three keys: "sq", "alb" and
    /// "sqi". The first pass ignores case, so Find("ALB", "") and Find("sqi", "") both return it.
    /// </summary>
    [JsonIgnore] public static Iso639 sq { get; } = new("sq", "sqi", "alb", "アルバニア語", "Albanian");
    /// <summary>
    /// Description packs two English names joined by "; ". Find never reads Description, so neither
    /// "Amharic" nor "Abyssinian" leads back to this entry.
    /// </summary>
    [JsonIgnore] public static Iso639 am { get; } = new("am", "amh", "amh", "アムハラ語", "Amharic; Abyssinian");
    [JsonIgnore] public static Iso639 ar { get; } = new("ar", "ara", "ara", "アラビア語", "Arabic");
    [JsonIgnore] public static Iso639 an { get; } = new("an", "arg", "arg", "アラゴン語", "Aragonese");
    /// <summary>
    /// The three-letter codes differ ("hye" and "arm"), so All keys this entry as "hy", "arm" and
    /// "hye".
    /// </summary>
    [JsonIgnore] public static Iso639 hy { get; } = new("hy", "hye", "arm", "アルメニア語", "Armenian");
    /// <summary>
    /// The @ prefix lets the C# keyword as serve as a property name. The property is still called
    /// as, and the entry's Code is the plain string "as".
    /// </summary>
    [JsonIgnore] public static Iso639 @as { get; } = new("as", "asm", "asm", "アッサム語", "Assamese");
    [JsonIgnore] public static Iso639 av { get; } = new("av", "ava", "ava", "アバール語", "Avaric");
    [JsonIgnore] public static Iso639 ae { get; } = new("ae", "ave", "ave", "アベスタ語", "Avestan");
    [JsonIgnore] public static Iso639 ay { get; } = new("ay", "aym", "aym", "アイマラ語", "Aymara");
    [JsonIgnore] public static Iso639 az { get; } = new("az", "aze", "aze", "アゼルバイジャン語", "Azerbaijani");
    [JsonIgnore] public static Iso639 ba { get; } = new("ba", "bak", "bak", "バシュキール語", "Bashkir");
    [JsonIgnore] public static Iso639 bm { get; } = new("bm", "bam", "bam", "バンバラ語", "Bambara");
    /// <summary>
    /// "eus" and "baq" both resolve here through All, alongside "eu".
    /// </summary>
    [JsonIgnore] public static Iso639 eu { get; } = new("eu", "eus", "baq", "バスク語", "Basque");
    /// <summary>
    /// Name joins two Japanese names with a full-width "；", and the name passes only see Name
    /// whole. Find("", "ベラルーシ語") returns null. Find("", "白ロシア語") reaches the containment pass,
    /// where that text contains ru's Name "ロシア語", so it returns ru, not this entry.
    /// </summary>
    [JsonIgnore] public static Iso639 be { get; } = new("be", "bel", "bel", "白ロシア語；ベラルーシ語", "Belarusian; Byelorussian");
    [JsonIgnore] public static Iso639 bn { get; } = new("bn", "ben", "ben", "ベンガル語", "Bengali; Bangla");
    [JsonIgnore] public static Iso639 bh { get; } = new("bh", "bih", "bih", "ビハール語", "Bihari languages");
    [JsonIgnore] public static Iso639 bi { get; } = new("bi", "bis", "bis", "ビスラマ語", "Bislama");
    [JsonIgnore] public static Iso639 bs { get; } = new("bs", "bos", "bos", "ボスニア語", "Bosnian");
    [JsonIgnore] public static Iso639 br { get; } = new("br", "bre", "bre", "ブルトン語", "Breton");
    [JsonIgnore] public static Iso639 bg { get; } = new("bg", "bul", "bul", "ブルガリア語", "Bulgarian");
    /// <summary>
    /// Name joins two names with "；", so only the full string matches in the exact name pass. The
    /// distinct codes "mya" and "bur" both get keys in All.
    /// </summary>
    [JsonIgnore] public static Iso639 my { get; } = new("my", "mya", "bur", "ビルマ語；ミャンマー語", "Myanmar; Burmese");
    [JsonIgnore] public static Iso639 ca { get; } = new("ca", "cat", "cat", "カタロニア語", "Catalan");
    [JsonIgnore] public static Iso639 ch { get; } = new("ch", "cha", "cha", "チャモロ語", "Chamorro");
    [JsonIgnore] public static Iso639 ce { get; } = new("ce", "che", "che", "チェチェン語", "Chechen");
    /// <summary>
    /// zh's Name "中国語" is also the start of lzh's Name. Find("", "中国語(漢文)") still returns lzh, from
    /// the exact name pass. A longer text such as "中国語(漢文)の教材" contains both Names in the
    /// containment pass, so the result is whichever comes first in All's enumeration. "zh-Hant" and
    /// "zh_TW" reach zh through the prefix pass.
    /// </summary>
    [JsonIgnore] public static Iso639 zh { get; } = new("zh", "zho", "chi", "中国語", "Chinese");

    /// <summary>
    /// Name "教会スラブ語" is short enough to match inside longer text. Find("", "古代教会スラブ語") fails the
    /// exact passes, then the containment pass finds this Name inside the text and returns cu.
    /// </summary>
    [JsonIgnore]
    public static Iso639 cu { get; } = new("cu", "chu", "chu", "教会スラブ語", "Church Slavic; Old Slavonic; Church Slavonic; Old Bulgarian; Old Church Slavonic");

    [JsonIgnore] public static Iso639 cv { get; } = new("cv", "chv", "chv", "チュワシュ語", "Chuvash");
    [JsonIgnore] public static Iso639 kw { get; } = new("kw", "cor", "cor", "コーンウォール語", "Cornish");
    [JsonIgnore] public static Iso639 co { get; } = new("co", "cos", "cos", "コルシカ語", "Corsican");
    [JsonIgnore] public static Iso639 cr { get; } = new("cr", "cre", "cre", "クリー語", "Cree");
    /// <summary>
    /// "ces" and "cze" are both keys for this entry, so either three-letter form resolves in the
    /// exact key pass.
    /// </summary>
    [JsonIgnore] public static Iso639 cs { get; } = new("cs", "ces", "cze", "チェコ語", "Czech");
    [JsonIgnore] public static Iso639 da { get; } = new("da", "dan", "dan", "デンマーク語", "Danish");
    [JsonIgnore] public static Iso639 dv { get; } = new("dv", "div", "div", "ディベヒ語；モルジブ語", "Divehi; Dhivehi; Maldivian");
    /// <summary>
    /// "nld" and "dut" both map here in All.
    /// </summary>
    [JsonIgnore] public static Iso639 nl { get; } = new("nl", "nld", "dut", "オランダ語", "Dutch");

    [JsonIgnore]
    public static Iso639 dz { get; } = new("dz", "dzo", "dzo", "ゾンカ語；ブータン語", "Dzongkha; Bhutani; Butanese");

    /// <summary>
    /// Because this is a record, any Iso639 built with these same five arguments equals en by
    /// value. Any record whose Code is "en" also has IsKnown true. Find("eng-GB", "") returns null:
    /// the key pass sees "eng-GB", and the prefix pass compares "eng" with Code "en".
    /// </summary>
    [JsonIgnore] public static Iso639 en { get; } = new("en", "eng", "eng", "英語", "English");
    [JsonIgnore] public static Iso639 eo { get; } = new("eo", "epo", "epo", "エスペラント語", "Esperanto");
    [JsonIgnore] public static Iso639 et { get; } = new("et", "est", "est", "エストニア語", "Estonian");
    /// <summary>
    /// Name holds two alternatives joined by "；". Text naming only one of them does not match this
    /// entry in either name pass.
    /// </summary>
    [JsonIgnore] public static Iso639 ee { get; } = new("ee", "ewe", "ewe", "エウェ語群；エベ語群", "Ewe");

    [JsonIgnore]
    public static Iso639 fo { get; } = new("fo", "fao", "fao", "フェーロー語", "Faroese; Faeroese");

    [JsonIgnore] public static Iso639 fj { get; } = new("fj", "fij", "fij", "フィジー語", "Fijian");
    [JsonIgnore] public static Iso639 fi { get; } = new("fi", "fin", "fin", "フィンランド語", "Finnish");
    /// <summary>
    /// "fra" and "fre" are both keys, so Find("FRA", "") and Find("fre", "") both return fr in the
    /// first pass.
    /// </summary>
    [JsonIgnore] public static Iso639 fr { get; } = new("fr", "fra", "fre", "フランス語", "French");
    [JsonIgnore] public static Iso639 fy { get; } = new("fy", "fry", "fry", "フリジア語；西フリジア語", "Western Frisian");
    [JsonIgnore] public static Iso639 ff { get; } = new("ff", "ful", "ful", "フラニ語；フルフルデ語", "Fulah");
    /// <summary>
    /// Part2B "geo" and Part2T "kat" both map to this entry in All.
    /// </summary>
    [JsonIgnore] public static Iso639 ka { get; } = new("ka", "kat", "geo", "ジョージア語", "Georgian");
    /// <summary>
    /// Like the other entries with split three-letter codes, "deu" and "ger" both resolve here. The
    /// two-letter "de" is the only code the prefix pass can match.
    /// </summary>
    [JsonIgnore] public static Iso639 de { get; } = new("de", "deu", "ger", "ドイツ語", "German");

    /// <summary>
    /// Description lists three English names, but only the Japanese Name "高地スコットランド・ゲール語" takes
    /// part in Find's name passes.
    /// </summary>
    [JsonIgnore]
    public static Iso639 gd { get; } = new("gd", "gla", "gla", "高地スコットランド・ゲール語", "Gaelic; Scottish Gaelic; Gaelic (Scots)");

    [JsonIgnore] public static Iso639 ga { get; } = new("ga", "gle", "gle", "アイルランド語", "Irish");
    [JsonIgnore] public static Iso639 gl { get; } = new("gl", "glg", "glg", "ガリシア語", "Galician");
    [JsonIgnore] public static Iso639 gv { get; } = new("gv", "glv", "glv", "マン島語", "Manx");
    /// <summary>
    /// Name is "現代ギリシア語", so Find("", "ギリシア語") returns null. The exact pass needs the full Name,
    /// and the containment pass needs the text to include it.
    /// </summary>
    [JsonIgnore] public static Iso639 el { get; } = new("el", "ell", "gre", "現代ギリシア語", "Modern Greek (post 1453)");
    [JsonIgnore] public static Iso639 gn { get; } = new("gn", "grn", "grn", "グァラニ語；ワラニー語", "Guarani");
    [JsonIgnore] public static Iso639 gu { get; } = new("gu", "guj", "guj", "グジャラート語", "Gujarati");

    /// <summary>
    /// Name joins two forms with "；". Find("", "ハイチ語") matches neither pass and returns null when
    /// the code matches nothing either.
    /// </summary>
    [JsonIgnore]
    public static Iso639 ht { get; } = new("ht", "hat", "hat", "ハイチ語；ハイチ・クレオール語", "Haitian; Haitian Creole");

    [JsonIgnore] public static Iso639 ha { get; } = new("ha", "hau", "hau", "ハウサ語", "Hausa");
    [JsonIgnore] public static Iso639 he { get; } = new("he", "heb", "heb", "ヘブライ語", "Hebrew");
    [JsonIgnore] public static Iso639 hz { get; } = new("hz", "her", "her", "ヘレロ語", "Herero");
    [JsonIgnore] public static Iso639 hi { get; } = new("hi", "hin", "hin", "ヒンディー語", "Hindi");
    [JsonIgnore] public static Iso639 ho { get; } = new("ho", "hmo", "hmo", "ヒリモトゥ語", "Hiri Motu");
    [JsonIgnore] public static Iso639 hu { get; } = new("hu", "hun", "hun", "ハンガリー語；マジャル語", "Hungarian");
    [JsonIgnore] public static Iso639 ig { get; } = new("ig", "ibo", "ibo", "イグボ語；イボ語", "Igbo");
    /// <summary>
    /// The @ prefix is needed because is is a C# keyword; Code is the plain string "is". "isl" and
    /// "ice" both map here.
    /// </summary>
    [JsonIgnore] public static Iso639 @is { get; } = new("is", "isl", "ice", "アイスランド語", "Icelandic");
    [JsonIgnore] public static Iso639 io { get; } = new("io", "ido", "ido", "イド語", "Ido");

    /// <summary>
    /// Part2T and Part2B are both "iii", so All adds that single three-letter key next to "ii".
    /// </summary>
    [JsonIgnore]
    public static Iso639 ii { get; } = new("ii", "iii", "iii", "彝語", "Sichuan Yi; Nuosu");

    [JsonIgnore] public static Iso639 iu { get; } = new("iu", "iku", "iku", "イヌイット語；エスキモー語", "Inuktitut");

    /// <summary>
    /// Name "インターリング" is a prefix of ia's Name "インターリンガ語" but not a substring of it. Find("",
    /// "インターリンガ語") still returns ia in the exact name pass.
    /// </summary>
    [JsonIgnore]
    public static Iso639 ie { get; } = new("ie", "ile", "ile", "インターリング", "Interlingue; Occidental");

    [JsonIgnore] public static Iso639 ia { get; } = new("ia", "ina", "ina", "インターリンガ語", "Interlingua");
    [JsonIgnore] public static Iso639 id { get; } = new("id", "ind", "ind", "インドネシア語", "Indonesian");
    [JsonIgnore] public static Iso639 ik { get; } = new("ik", "ipk", "ipk", "イヌピアック語", "Inupiaq");
    [JsonIgnore] public static Iso639 it { get; } = new("it", "ita", "ita", "イタリア語", "Italian");
    /// <summary>
    /// Part2T "jaw" and Part2B "jav" differ, and All keys both to this entry.
    /// </summary>
    [JsonIgnore] public static Iso639 jv { get; } = new("jv", "jaw", "jav", "ジャワ語", "Javanese");
    /// <summary>
    /// Find("ja-JP", "") misses the key and name passes, then the prefix pass splits off "ja" and
    /// matches this Code. Find("", "日本語") returns it in the exact name pass.
    /// </summary>
    [JsonIgnore] public static Iso639 ja { get; } = new("ja", "jpn", "jpn", "日本語", "Japanese");
    [JsonIgnore] public static Iso639 kl { get; } = new("kl", "kal", "kal", "グリーンランド語", "Greenlandic; Kalaallisut");
    [JsonIgnore] public static Iso639 kn { get; } = new("kn", "kan", "kan", "カンナダ語", "Kannada");
    [JsonIgnore] public static Iso639 ks { get; } = new("ks", "kas", "kas", "カシュミール語", "Kashmiri");
    [JsonIgnore] public static Iso639 kr { get; } = new("kr", "kau", "kau", "カヌリ語", "Kanuri");
    [JsonIgnore] public static Iso639 kk { get; } = new("kk", "kaz", "kaz", "カザフ語", "Kazakh");
    [JsonIgnore] public static Iso639 km { get; } = new("km", "khm", "khm", "カンボジア語；クメール語", "Central Khmer");
    [JsonIgnore] public static Iso639 ki { get; } = new("ki", "kik", "kik", "キクユ語", "Kikuyu; Gikuyu");
    [JsonIgnore] public static Iso639 rw { get; } = new("rw", "kin", "kin", "ルワンダ語", "Kinyarwanda; Rwanda");
    [JsonIgnore] public static Iso639 ky { get; } = new("ky", "kir", "kir", "キルギス語", "Kirghiz; Kyrgyz");
    [JsonIgnore] public static Iso639 kv { get; } = new("kv", "kom", "kom", "コミ語", "Komi");
    [JsonIgnore] public static Iso639 kg { get; } = new("kg", "kon", "kon", "コンゴ語", "Kongo");
    [JsonIgnore] public static Iso639 ko { get; } = new("ko", "kor", "kor", "韓国語；朝鮮語", "Korean");
    [JsonIgnore] public static Iso639 kj { get; } = new("kj", "kua", "kua", "クワニャマ語", "Kuanyama; Kwanyama");
    /// <summary>
    /// This Name "クルド語" is identical to kmr's Name, so Find("", "クルド語") cannot tell the two apart.
    /// It returns whichever of them comes first in All's enumeration. Only a code such as "ku",
    /// "kur" or "kmr" picks one directly.
    /// </summary>
    [JsonIgnore] public static Iso639 ku { get; } = new("ku", "kur", "kur", "クルド語", "Kurdish");
    [JsonIgnore] public static Iso639 lo { get; } = new("lo", "lao", "lao", "ラオ語", "Laotian; Lao");
    [JsonIgnore] public static Iso639 la { get; } = new("la", "lat", "lat", "ラテン語", "Latin");
    [JsonIgnore] public static Iso639 lv { get; } = new("lv", "lav", "lav", "ラトビア語", "Latvian; Lettish");
    [JsonIgnore] public static Iso639 li { get; } = new("li", "lim", "lim", "リンブルガー語", "Limburgan; Limburger; Limburgish");
    [JsonIgnore] public static Iso639 ln { get; } = new("ln", "lin", "lin", "リンガラ語", "Lingala");
    [JsonIgnore] public static Iso639 lt { get; } = new("lt", "lit", "lit", "リトアニア語", "Lithuanian");

    [JsonIgnore]
    public static Iso639 lb { get; } = new("lb", "ltz", "ltz", "ルクセンブルク語", "Luxembourgish; Letzeburgesch");

    [JsonIgnore] public static Iso639 lu { get; } = new("lu", "lub", "lub", "キルバ語", "Luba-Katanga");
    [JsonIgnore] public static Iso639 lg { get; } = new("lg", "lug", "lug", "ガンダ語", "Ganda");
    [JsonIgnore] public static Iso639 mk { get; } = new("mk", "mkd", "mac", "マケドニア語", "Macedonian");
    [JsonIgnore] public static Iso639 mh { get; } = new("mh", "mah", "mah", "マーシャル語", "Marshallese");
    [JsonIgnore] public static Iso639 ml { get; } = new("ml", "mal", "mal", "マラヤーラム語", "Malayalam");
    [JsonIgnore] public static Iso639 mi { get; } = new("mi", "mri", "mao", "マオリ語", "Maori");
    [JsonIgnore] public static Iso639 mr { get; } = new("mr", "mar", "mar", "マラーティー語", "Marathi");
    [JsonIgnore] public static Iso639 ms { get; } = new("ms", "msa", "may", "マレー語", "Malay");
    [JsonIgnore] public static Iso639 mg { get; } = new("mg", "mlg", "mlg", "マラガシ語", "Malagasy");
    [JsonIgnore] public static Iso639 mt { get; } = new("mt", "mlt", "mlt", "マルタ語", "Maltese");
    [JsonIgnore] public static Iso639 mo { get; } = new("mo", "mol", "mol", "モルダビア語", "Moldavian");
    /// <summary>
    /// Name "満州語；モンゴル語" holds two names, so Find("", "モンゴル語") returns null. The exact pass wants
    /// the whole string, and the containment pass would need the text to contain it.
    /// </summary>
    [JsonIgnore] public static Iso639 mn { get; } = new("mn", "mon", "mon", "満州語；モンゴル語", "Mongolian");
    [JsonIgnore] public static Iso639 na { get; } = new("na", "nau", "nau", "ナウル語", "Nauran");
    [JsonIgnore] public static Iso639 nv { get; } = new("nv", "nav", "nav", "ナバホ語", "Navajo; Navaho");
    [JsonIgnore] public static Iso639 nr { get; } = new("nr", "nbl", "nbl", "南ンデベレ語", "Ndebele, South; South Ndebele");
    [JsonIgnore] public static Iso639 nd { get; } = new("nd", "nde", "nde", "北ンデベレ語", "Ndebele, North; North Ndebele");
    [JsonIgnore] public static Iso639 ng { get; } = new("ng", "ndo", "ndo", "ンドゥンガ語", "Ndonga");
    [JsonIgnore] public static Iso639 ne { get; } = new("ne", "nep", "nep", "ネパール語", "Nepali");
    /// <summary>
    /// nn and nb both have Names that don't contain "ノルウェー語", so a Japanese name search for that
    /// word reaches only no.
    /// </summary>
    [JsonIgnore] public static Iso639 nn { get; } = new("nn", "nno", "nno", "ニューノシュク", "Norwegian Nynorsk; Nynorsk, Norwegian");
    [JsonIgnore] public static Iso639 nb { get; } = new("nb", "nob", "nob", "ブークモール", "Bokmål, Norwegian; Norwegian Bokmål");
    /// <summary>
    /// Find("", "ノルウェー語") returns this entry in the exact name pass. Codes "nn" and "nb" reach
    /// their own entries, and "nor" maps here.
    /// </summary>
    [JsonIgnore] public static Iso639 no { get; } = new("no", "nor", "nor", "ノルウェー語", "Norwegian");
    [JsonIgnore] public static Iso639 ny { get; } = new("ny", "nya", "nya", "チェワ語；ニャンジャ語", "Chichewa; Chewa; Nyanja");
    [JsonIgnore] public static Iso639 oc { get; } = new("oc", "oci", "oci", "オック語", "Occitan (post 1500)");
    [JsonIgnore] public static Iso639 oj { get; } = new("oj", "oji", "oji", "オジブワ語", "Ojibwa");
    /// <summary>
    /// or is a contextual keyword and is valid as an identifier, so this property needs no @
    /// prefix, unlike as and is.
    /// </summary>
    [JsonIgnore] public static Iso639 or { get; } = new("or", "ori", "ori", "オリヤー語", "Oriya");
    [JsonIgnore] public static Iso639 om { get; } = new("om", "orm", "orm", "オロモ語；ガッラ語", "Oromo; Afan Oromo; Galla");
    [JsonIgnore] public static Iso639 os { get; } = new("os", "oss", "oss", "オセット語", "Ossetian; Ossetic");
    [JsonIgnore] public static Iso639 pa { get; } = new("pa", "pan", "pan", "パンジャーブ語", "Punjabi; Panjabi");
    /// <summary>
    /// "fas" and "per" both resolve here through All.
    /// </summary>
    [JsonIgnore] public static Iso639 fa { get; } = new("fa", "fas", "per", "ペルシア語", "Farsi; Persian");
    [JsonIgnore] public static Iso639 pi { get; } = new("pi", "pli", "pli", "パーリ語", "Pali");
    [JsonIgnore] public static Iso639 pl { get; } = new("pl", "pol", "pol", "ポーランド語", "Polish");
    [JsonIgnore] public static Iso639 pt { get; } = new("pt", "por", "por", "ポルトガル語", "Portuguese");
    [JsonIgnore] public static Iso639 ps { get; } = new("ps", "pus", "pus", "パシュトー語", "Pushto; Pashto");
    [JsonIgnore] public static Iso639 qu { get; } = new("qu", "que", "que", "ケチュア語", "Quechua");
    [JsonIgnore] public static Iso639 rm { get; } = new("rm", "roh", "roh", "レト・ロマンス語；ロマンシュ語", "Romansh");
    /// <summary>
    /// "ron" and "rum" both map to this entry.
    /// </summary>
    [JsonIgnore] public static Iso639 ro { get; } = new("ro", "ron", "rum", "ルーマニア語", "Romanian");
    [JsonIgnore] public static Iso639 rn { get; } = new("rn", "run", "run", "ルンディ語", "Kirundi; Rundi");
    [JsonIgnore] public static Iso639 ru { get; } = new("ru", "rus", "rus", "ロシア語", "Russian");
    [JsonIgnore] public static Iso639 sg { get; } = new("sg", "sag", "sag", "サンゴ語", "Sangho");
    [JsonIgnore] public static Iso639 sa { get; } = new("sa", "san", "san", "サンスクリット語", "Sanskrit");
    /// <summary>
    /// Part2B is "scc" while Part2T is "srp", and All keys both to sr.
    /// </summary>
    [JsonIgnore] public static Iso639 sr { get; } = new("sr", "srp", "scc", "セルビア語", "Serbian");
    /// <summary>
    /// Part2B "scr" and Part2T "hrv" both key to this entry in All.
    /// </summary>
    [JsonIgnore] public static Iso639 hr { get; } = new("hr", "hrv", "scr", "クロアチア語", "Croatian");
    [JsonIgnore] public static Iso639 si { get; } = new("si", "sin", "sin", "シンハラ語", "Sinhala; Sinhalese");
    [JsonIgnore] public static Iso639 sk { get; } = new("sk", "slk", "slo", "スロバキア語", "Slovak");
    [JsonIgnore] public static Iso639 sl { get; } = new("sl", "slv", "slv", "スロベニア語", "Slovenian");
    [JsonIgnore] public static Iso639 se { get; } = new("se", "sme", "sme", "北サーミ語", "Northern Sami");
    [JsonIgnore] public static Iso639 sm { get; } = new("sm", "smo", "smo", "サモア語", "Samoan");
    [JsonIgnore] public static Iso639 sn { get; } = new("sn", "sna", "sna", "ショナ語", "Shona; Chishona");
    [JsonIgnore] public static Iso639 sd { get; } = new("sd", "snd", "snd", "シンド語", "Sindhi");
    [JsonIgnore] public static Iso639 so { get; } = new("so", "som", "som", "ソマリ語", "Somali");
    [JsonIgnore] public static Iso639 st { get; } = new("st", "sot", "sot", "南ソト語", "Sesotho; Southern Sotho ");
    /// <summary>
    /// Name joins two Japanese names with "；". A search naming only "スペイン語" fails both name passes.
    /// </summary>
    [JsonIgnore] public static Iso639 es { get; } = new("es", "spa", "spa", "スペイン語；カスティーヤ語", "Spanish; Castilian");
    [JsonIgnore] public static Iso639 sc { get; } = new("sc", "srd", "srd", "サルデーニャ語", "Sardinian");
    [JsonIgnore] public static Iso639 ss { get; } = new("ss", "ssw", "ssw", "スワティ語", "Swazi; Swati; Siswati");
    [JsonIgnore] public static Iso639 su { get; } = new("su", "sun", "sun", "スンダ語", "Sundanese");
    [JsonIgnore] public static Iso639 sw { get; } = new("sw", "swa", "swa", "スワヒリ語", "Swahili; Kiswahili");
    [JsonIgnore] public static Iso639 sv { get; } = new("sv", "swe", "swe", "スウェーデン語", "Swedish");
    [JsonIgnore] public static Iso639 ty { get; } = new("ty", "tah", "tah", "タヒチ語", "Tahitian");
    [JsonIgnore] public static Iso639 ta { get; } = new("ta", "tam", "tam", "タミル語", "Tamil");
    [JsonIgnore] public static Iso639 tt { get; } = new("tt", "tat", "tat", "タタール語", "Tatar");
    [JsonIgnore] public static Iso639 te { get; } = new("te", "tel", "tel", "テルグ語", "Telugu");
    [JsonIgnore] public static Iso639 tg { get; } = new("tg", "tgk", "tgk", "タジク語", "Tajiki");
    [JsonIgnore] public static Iso639 tl { get; } = new("tl", "tgl", "tgl", "タガログ語", "Tagalog");
    [JsonIgnore] public static Iso639 th { get; } = new("th", "tha", "tha", "タイ語", "Thai");
    [JsonIgnore] public static Iso639 bo { get; } = new("bo", "bod", "tib", "チベット語", "Tibetan");
    [JsonIgnore] public static Iso639 ti { get; } = new("ti", "tir", "tir", "ティグリニア語", "Tigrinya");
    /// <summary>
    /// Name includes an ASCII parenthesised note, so Find("", "トンガ語") returns null. Only the full
    /// "トンガ語(トンガ諸島)" or text containing it matches by name.
    /// </summary>
    [JsonIgnore] public static Iso639 to { get; } = new("to", "ton", "ton", "トンガ語(トンガ諸島)", "Tongan (Tonga Islands)");
    [JsonIgnore] public static Iso639 tn { get; } = new("tn", "tsn", "tsn", "ツワナ語", "Setswana; Tswana");
    [JsonIgnore] public static Iso639 ts { get; } = new("ts", "tso", "tso", "ツォンガ語", "Tsonga");
    [JsonIgnore] public static Iso639 tk { get; } = new("tk", "tuk", "tuk", "トルクメン語", "Turkmen");
    [JsonIgnore] public static Iso639 tr { get; } = new("tr", "tur", "tur", "トルコ語", "Turkish");
    [JsonIgnore] public static Iso639 tw { get; } = new("tw", "twi", "twi", "チュイ語", "Twi; Tshi");
    [JsonIgnore] public static Iso639 ug { get; } = new("ug", "uig", "uig", "ウイグル語", "Uighur; Uyghur");
    [JsonIgnore] public static Iso639 uk { get; } = new("uk", "ukr", "ukr", "ウクライナ語", "Ukrainian");
    [JsonIgnore] public static Iso639 ur { get; } = new("ur", "urd", "urd", "ウルドゥー語", "Urdu");
    [JsonIgnore] public static Iso639 uz { get; } = new("uz", "uzb", "uzb", "ウズベク語", "Uzbek");
    [JsonIgnore] public static Iso639 ve { get; } = new("ve", "ven", "ven", "ベンダ語", "Venda");
    [JsonIgnore] public static Iso639 vi { get; } = new("vi", "vie", "vie", "ベトナム語", "Vietnamese");
    [JsonIgnore] public static Iso639 vo { get; } = new("vo", "vol", "vol", "ボラピューク語", "Volapuk");
    /// <summary>
    /// "cym" and "wel" are both keys here.
    /// </summary>
    [JsonIgnore] public static Iso639 cy { get; } = new("cy", "cym", "wel", "ウェールズ語", "Welsh");
    [JsonIgnore] public static Iso639 wa { get; } = new("wa", "wln", "wln", "ワロン語", "Walloon");
    [JsonIgnore] public static Iso639 wo { get; } = new("wo", "wol", "wol", "ウォロフ語", "Wolof");
    [JsonIgnore] public static Iso639 xh { get; } = new("xh", "xho", "xho", "コサ語", "Xhosa");
    [JsonIgnore] public static Iso639 yi { get; } = new("yi", "yid", "yid", "イディッシュ語", "Yiddish");
    [JsonIgnore] public static Iso639 yo { get; } = new("yo", "yor", "yor", "ヨルバ語", "Yoruba");
    [JsonIgnore] public static Iso639 za { get; } = new("za", "zha", "zha", "チュワン語", "Zhuang; Chuang");
    [JsonIgnore] public static Iso639 zu { get; } = new("zu", "zul", "zul", "ズールー語", "Zulu");
    /// <summary>
    /// Built with the four-argument form, so Code is the three-letter "fil" and Part1 is empty.
    /// Find("fil-PH", "") misses the key pass, then the prefix pass splits off "fil" and matches
    /// this Code.
    /// </summary>
    [JsonIgnore] public static Iso639 fil { get; } = new("fil", "fil", "Filipino; Pilipino", "フィリピン語");
    /// <summary>
    /// Same four-argument form as fil. Its Description is never searched, so "tlhIngan-Hol" finds
    /// nothing; the code "tlh" does.
    /// </summary>
    [JsonIgnore] public static Iso639 tlh { get; } = new("tlh", "tlh", "Klingon; tlhIngan-Hol", "クリンゴン語");
    /// <summary>
    /// The two-argument form leaves Part1, Part2T, Part2B and Description empty; Name and
    /// JapaneseDescription both hold "クルド語". Since ku has that same Name, only the code "kmr"
    /// reaches this entry reliably.
    /// </summary>
    [JsonIgnore] public static Iso639 kmr { get; } = new("kmr", "クルド語");
    /// <summary>
    /// Find("", "中国語(漢文)") returns this entry in the exact name pass, before the containment pass
    /// could also match zh. Find("lzh", "") returns it in the key pass.
    /// </summary>
    [JsonIgnore] public static Iso639 lzh { get; } = new("lzh", "中国語(漢文)");
    [JsonIgnore] public static Iso639 mww { get; } = new("mww", "白苗語");
    [JsonIgnore] public static Iso639 otq { get; } = new("otq", "オトミ語");
    [JsonIgnore] public static Iso639 prs { get; } = new("prs", "ダリー語");
    [JsonIgnore] public static Iso639 yua { get; } = new("yua", "ユカテコ語");
    /// <summary>
    /// Like the other two-argument entries above, only Code, Name and JapaneseDescription are set.
    /// These entries can be found by code through the key or prefix pass, for example "yue-HK", or
    /// by their exact Japanese name.
    /// </summary>
    [JsonIgnore] public static Iso639 yue { get; } = new("yue", "粤語");

    /// <summary>
    /// This must stay below every entry it lists. Static auto-property initializers run in source
    /// order, so moving it above an entry would store null for that entry. Keys are the two-letter
    /// code plus each distinct three-letter code, all lower case. Where Part2T and Part2B are equal
    /// only one three-letter key is added: "sq", "alb" and "sqi" all map to sq, but only "en" and
    /// "eng" map to en. A repeated key throws during type initialization, which leaves the whole
    /// type unusable. Since one entry sits under several keys, Values yields the same instance more
    /// than once. Key lookups use the default comparer and are case-sensitive. IsKnown tests an
    /// entry's Code against these keys, so Empty is not known, and neither is any record whose Code
    /// is not one of these exact lower-case strings.
    /// </summary>
    [JsonIgnore] public static IReadOnlyDictionary<string, Iso639> All { get; } = new Dictionary<string, Iso639>
    {
        { "ab", ab },
        { "aa", aa },
        { "af", af },
        { "ak", ak },
        { "sq", sq },
        { "am", am },
        { "ar", ar },
        { "an", an },
        { "hy", hy },
        { "as", @as },
        { "av", av },
        { "ae", ae },
        { "ay", ay },
        { "az", az },
        { "bm", bm },
        { "ba", ba },
        { "eu", eu },
        { "be", be },
        { "bn", bn },
        { "bh", bh },
        { "bi", bi },
        { "bs", bs },
        { "br", br },
        { "bg", bg },
        { "my", my },
        { "ca", ca },
        { "ch", ch },
        { "ce", ce },
        { "ny", ny },
        { "zh", zh },
        { "cv", cv },
        { "kw", kw },
        { "co", co },
        { "cr", cr },
        { "hr", hr },
        { "cs", cs },
        { "da", da },
        { "dv", dv },
        { "nl", nl },
        { "dz", dz },
        { "en", en },
        { "eo", eo },
        { "et", et },
        { "ee", ee },
        { "fo", fo },
        { "fj", fj },
        { "fi", fi },
        { "fr", fr },
        { "ff", ff },
        { "gl", gl },
        { "ka", ka },
        { "de", de },
        { "el", el },
        { "gn", gn },
        { "gu", gu },
        { "ht", ht },
        { "ha", ha },
        { "he", he },
        { "hz", hz },
        { "hi", hi },
        { "ho", ho },
        { "hu", hu },
        { "ia", ia },
        { "id", id },
        { "ie", ie },
        { "ga", ga },
        { "ig", ig },
        { "ik", ik },
        { "io", io },
        { "is", @is },
        { "it", it },
        { "iu", iu },
        { "ja", ja },
        { "jv", jv },
        { "kl", kl },
        { "kn", kn },
        { "kr", kr },
        { "ks", ks },
        { "kk", kk },
        { "km", km },
        { "ki", ki },
        { "rw", rw },
        { "ky", ky },
        { "kv", kv },
        { "kg", kg },
        { "ko", ko },
        { "ku", ku },
        { "kj", kj },
        { "la", la },
        { "lb", lb },
        { "lg", lg },
        { "li", li },
        { "ln", ln },
        { "lo", lo },
        { "lt", lt },
        { "lu", lu },
        { "lv", lv },
        { "gv", gv },
        { "mk", mk },
        { "mg", mg },
        { "ms", ms },
        { "ml", ml },
        { "mt", mt },
        { "mi", mi },
        { "mr", mr },
        { "mh", mh },
        { "mn", mn },
        { "mo", mo },
        { "na", na },
        { "nv", nv },
        { "nb", nb },
        { "nd", nd },
        { "ne", ne },
        { "ng", ng },
        { "nn", nn },
        { "no", no },
        { "ii", ii },
        { "nr", nr },
        { "oc", oc },
        { "oj", oj },
        { "cu", cu },
        { "om", om },
        { "or", or },
        { "os", os },
        { "pa", pa },
        { "pi", pi },
        { "fa", fa },
        { "pl", pl },
        { "ps", ps },
        { "pt", pt },
        { "qu", qu },
        { "rm", rm },
        { "rn", rn },
        { "ro", ro },
        { "ru", ru },
        { "sa", sa },
        { "sc", sc },
        { "sd", sd },
        { "se", se },
        { "sm", sm },
        { "sg", sg },
        { "sr", sr },
        { "gd", gd },
        { "sn", sn },
        { "si", si },
        { "sk", sk },
        { "sl", sl },
        { "so", so },
        { "st", st },
        { "es", es },
        { "su", su },
        { "sw", sw },
        { "ss", ss },
        { "sv", sv },
        { "ta", ta },
        { "te", te },
        { "tg", tg },
        { "th", th },
        { "ti", ti },
        { "bo", bo },
        { "tk", tk },
        { "tl", tl },
        { "tn", tn },
        { "to", to },
        { "tr", tr },
        { "ts", ts },
        { "tt", tt },
        { "tw", tw },
        { "ty", ty },
        { "ug", ug },
        { "uk", uk },
        { "ur", ur },
        { "uz", uz },
        { "ve", ve },
        { "vi", vi },
        { "vo", vo },
        { "wa", wa },
        { "cy", cy },
        { "wo", wo },
        { "fy", fy },
        { "xh", xh },
        { "yi", yi },
        { "yo", yo },
        { "za", za },
        { "zu", zu },
        { "aar", aa },
        { "abk", ab },
        { "afr", af },
        { "aka", ak },
        { "alb", sq },
        { "amh", am },
        { "ara", ar },
        { "arg", an },
        { "arm", hy },
        { "asm", @as },
        { "ava", av },
        { "ave", ae },
        { "aym", ay },
        { "aze", az },
        { "bak", ba },
        { "bam", bm },
        { "baq", eu },
        { "bel", be },
        { "ben", bn },
        { "bih", bh },
        { "bis", bi },
        { "bos", bs },
        { "bre", br },
        { "bul", bg },
        { "bur", my },
        { "cat", ca },
        { "cha", ch },
        { "che", ce },
        { "chi", zh },
        { "chu", cu },
        { "chv", cv },
        { "cor", kw },
        { "cos", co },
        { "cre", cr },
        { "cze", cs },
        { "dan", da },
        { "div", dv },
        { "dut", nl },
        { "dzo", dz },
        { "eng", en },
        { "epo", eo },
        { "est", et },
        { "ewe", ee },
        { "fao", fo },
        { "fij", fj },
        { "fin", fi },
        { "fre", fr },
        { "fry", fy },
        { "ful", ff },
        { "geo", ka },
        { "ger", de },
        { "gla", gd },
        { "gle", ga },
        { "glg", gl },
        { "glv", gv },
        { "gre", el },
        { "grn", gn },
        { "guj", gu },
        { "hat", ht },
        { "hau", ha },
        { "heb", he },
        { "her", hz },
        { "hin", hi },
        { "hmo", ho },
        { "hun", hu },
        { "ibo", ig },
        { "ice", @is },
        { "ido", io },
        { "iii", ii },
        { "iku", iu },
        { "ile", ie },
        { "ina", ia },
        { "ind", id },
        { "ipk", ik },
        { "ita", it },
        { "jav", jv },
        { "jpn", ja },
        { "kal", kl },
        { "kan", kn },
        { "kas", ks },
        { "kau", kr },
        { "kaz", kk },
        { "khm", km },
        { "kik", ki },
        { "kin", rw },
        { "kir", ky },
        { "kom", kv },
        { "kon", kg },
        { "kor", ko },
        { "kua", kj },
        { "kur", ku },
        { "lao", lo },
        { "lat", la },
        { "lav", lv },
        { "lim", li },
        { "lin", ln },
        { "lit", lt },
        { "ltz", lb },
        { "lub", lu },
        { "lug", lg },
        { "mac", mk },
        { "mah", mh },
        { "mal", ml },
        { "mao", mi },
        { "mar", mr },
        { "may", ms },
        { "mlg", mg },
        { "mlt", mt },
        { "mol", mo },
        { "mon", mn },
        { "nau", na },
        { "nav", nv },
        { "nbl", nr },
        { "nde", nd },
        { "ndo", ng },
        { "nep", ne },
        { "nno", nn },
        { "nob", nb },
        { "nor", no },
        { "nya", ny },
        { "oci", oc },
        { "oji", oj },
        { "ori", or },
        { "orm", om },
        { "oss", os },
        { "pan", pa },
        { "per", fa },
        { "pli", pi },
        { "pol", pl },
        { "por", pt },
        { "pus", ps },
        { "que", qu },
        { "roh", rm },
        { "rum", ro },
        { "run", rn },
        { "rus", ru },
        { "sag", sg },
        { "san", sa },
        { "scc", sr },
        { "scr", hr },
        { "sin", si },
        { "slo", sk },
        { "slv", sl },
        { "sme", se },
        { "smo", sm },
        { "sna", sn },
        { "snd", sd },
        { "som", so },
        { "sot", st },
        { "spa", es },
        { "srd", sc },
        { "ssw", ss },
        { "sun", su },
        { "swa", sw },
        { "swe", sv },
        { "tah", ty },
        { "tam", ta },
        { "tat", tt },
        { "tel", te },
        { "tgk", tg },
        { "tgl", tl },
        { "tha", th },
        { "tib", bo },
        { "tir", ti },
        { "ton", to },
        { "tsn", tn },
        { "tso", ts },
        { "tuk", tk },
        { "tur", tr },
        { "twi", tw },
        { "uig", ug },
        { "ukr", uk },
        { "urd", ur },
        { "uzb", uz },
        { "ven", ve },
        { "vie", vi },
        { "vol", vo },
        { "wel", cy },
        { "wln", wa },
        { "wol", wo },
        { "xho", xh },
        { "yid", yi },
        { "yor", yo },
        { "zha", za },
        { "zul", zu },
        { "sqi", sq },
        { "hye", hy },
        { "eus", eu },
        { "mya", my },
        { "zho", zh },
        { "ces", cs },
        { "nld", nl },
        { "fra", fr },
        { "kat", ka },
        { "deu", de },
        { "ell", el },
        { "isl", @is },
        { "jaw", jv },
        { "mkd", mk },
        { "mri", mi },
        { "msa", ms },
        { "fas", fa },
        { "ron", ro },
        { "srp", sr },
        { "hrv", hr },
        { "slk", sk },
        { "bod", bo },
        { "cym", cy },
        { "fil", fil },
        { "tlh", tlh },
        { "kmr", kmr },
        { "lzh", lzh },
        { "mww", mww },
        { "otq", otq },
        { "prs", prs },
        { "yua", yua },
        { "yue", yue }
    };

    /// <summary>
    ///     ISO639の言語を部分一致で検索する
    /// </summary>
    public static Iso639? Find(string code, string name)
    {
        // codeが完全一致
        var finds = All.FirstOrDefault(kv => kv.Key.Equals(code, StringComparison.OrdinalIgnoreCase)).Value;
        // The search runs in four passes and stops at the first hit. Within a pass, the first
        // match in All's enumeration order wins, and because Values repeats instances the same
        // entry can be checked several times. The two exact passes ignore case. A null argument
        // simply fails these passes rather than throwing.
        if (finds is not null) return finds;

        // nameが完全一致
        finds = All.Values.FirstOrDefault(kv => kv.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        // This compares only Name, which is the Japanese name for entries made with the
        // five-argument form. The English Description is never searched.
        if (finds is not null) return finds;

        // codeが部分一致
        finds = All.Values.FirstOrDefault(kv => code.Split('-', '_')[0] == kv.Code);
        // The test takes the part of the given code before the first '-' or '_' and compares it
        // with an entry's code, using case-sensitive ordinal comparison. "en-US" returns en.
        // "EN-US" finds nothing in
        // this pass. A null code throws here unless an earlier pass already matched. An empty code
        // matches nothing, since every Code in All is non-empty.
        if (finds is not null) return finds;

        // nameが部分一致
        finds = All.Values.FirstOrDefault(kv => name.Contains(kv.Name));
        // This uses a reversed, case-sensitive containment test on the name, so a longer text that
        // contains an entry's full name matches. For example, "ドイツ語版" gives de. A null name throws
        // here unless an earlier pass already matched.
        if (finds is not null) return finds;
        // Reached when no pass matched, which includes the case where both arguments are empty
        // strings.
        return null;
    }

    /// <summary>
    ///     ISO639に登録されている言語か
    /// </summary>
    public bool IsKnown => All.Keys.Contains(this.Code);
}
