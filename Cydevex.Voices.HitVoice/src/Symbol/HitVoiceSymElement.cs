/*
 * Defines a fixed set of phonetic symbols as shared static record instances. The set covers
 * half-width katakana syllables with their unvoiced and nasal variants, plus accent, separator,
 * sentence-end, pause, phrase-speed and phrase-pitch marks. Each instance pairs the text it is
 * written as with a group and optional description and flags. The LineN arrays lay the kana out as
 * rows of five vowel columns, with null in empty cells, and All lists every symbol once without
 * gaps. Everything is a static initializer that runs in textual order, so declaration order
 * matters.
 */
using Cydevex.Extensions;

namespace Cydevex.Voices.HitVoice.Symbol;

/// <summary>
/// Value is the exact text of the symbol, which is one or more characters. Group buckets it with
/// its kana row or markup role, and Description defaults to null. IsUnVoice and IsNasal are false
/// unless a declaration below passes them. As a sealed record it compares by value across all five
/// properties, so an instance built elsewhere with the same Value, Group, Description and flags
/// equals the static one, while one differing only in Description does not.
/// </summary>
public sealed record HitVoiceSymElement(string Value, HitVoiceSymElementGroup Group, string? Description = null, bool IsUnVoice = false, bool IsNasal = false)
{
    /// <summary>
    /// Each plain vowel is a single half-width katakana character with no description or flags, so
    /// all three optional parameters keep their defaults.
    /// </summary>
    public static readonly HitVoiceSymElement ア = new("ｱ", HitVoiceSymElementGroup.A);
    public static readonly HitVoiceSymElement イ = new("ｲ", HitVoiceSymElementGroup.A);
    public static readonly HitVoiceSymElement ウ = new("ｳ", HitVoiceSymElementGroup.A);
    public static readonly HitVoiceSymElement エ = new("ｴ", HitVoiceSymElementGroup.A);
    public static readonly HitVoiceSymElement オ = new("ｵ", HitVoiceSymElementGroup.A);

    /// <summary>
    /// The Ka row's unvoiced forms follow as separate entries rather than as a flag on カ to コ, so a
    /// devoiced syllable is a different symbol object.
    /// </summary>
    public static readonly HitVoiceSymElement カ = new("ｶ", HitVoiceSymElementGroup.Ka);
    public static readonly HitVoiceSymElement キ = new("ｷ", HitVoiceSymElementGroup.Ka);
    public static readonly HitVoiceSymElement ク = new("ｸ", HitVoiceSymElementGroup.Ka);
    public static readonly HitVoiceSymElement ケ = new("ｹ", HitVoiceSymElementGroup.Ka);
    public static readonly HitVoiceSymElement コ = new("ｺ", HitVoiceSymElementGroup.Ka);
    /// <summary>
    /// An unvoiced entry's Value is its base kana's Value followed by "&gt;", the same text as
    /// UnVoice. For example, キu is "ｷ&gt;", which equals キ.Value + UnVoice.Value. It also gets its
    /// own group (KaU here) and IsUnVoice true, so the voiced and unvoiced forms differ in Group as
    /// well as in the flag.
    /// </summary>
    public static readonly HitVoiceSymElement キu = new("ｷ>", HitVoiceSymElementGroup.KaU, "無声化したｷ", IsUnVoice: true);
    public static readonly HitVoiceSymElement クu = new("ｸ>", HitVoiceSymElementGroup.KaU, "無声化したｸ", IsUnVoice: true);
    public static readonly HitVoiceSymElement サ = new("ｻ", HitVoiceSymElementGroup.Sa);
    public static readonly HitVoiceSymElement シ = new("ｼ", HitVoiceSymElementGroup.Sa);
    public static readonly HitVoiceSymElement ス = new("ｽ", HitVoiceSymElementGroup.Sa);
    public static readonly HitVoiceSymElement セ = new("ｾ", HitVoiceSymElementGroup.Sa);
    public static readonly HitVoiceSymElement ソ = new("ｿ", HitVoiceSymElementGroup.Sa);
    /// <summary>
    /// Same pattern as the Ka row: シu is "ｼ&gt;" in group SaU, with a Japanese description naming
    /// the base kana it devoices.
    /// </summary>
    public static readonly HitVoiceSymElement シu = new("ｼ>", HitVoiceSymElementGroup.SaU, "無声化したｼ", IsUnVoice: true);
    public static readonly HitVoiceSymElement スu = new("ｽ>", HitVoiceSymElementGroup.SaU, "無声化したｽ", IsUnVoice: true);
    public static readonly HitVoiceSymElement タ = new("ﾀ", HitVoiceSymElementGroup.Ta);
    public static readonly HitVoiceSymElement チ = new("ﾁ", HitVoiceSymElementGroup.Ta);
    public static readonly HitVoiceSymElement ツ = new("ﾂ", HitVoiceSymElementGroup.Ta);
    public static readonly HitVoiceSymElement テ = new("ﾃ", HitVoiceSymElementGroup.Ta);
    public static readonly HitVoiceSymElement ト = new("ﾄ", HitVoiceSymElementGroup.Ta);
    public static readonly HitVoiceSymElement チu = new("ﾁ>", HitVoiceSymElementGroup.TaU, "無声化したﾁ", IsUnVoice: true);
    public static readonly HitVoiceSymElement ツu = new("ﾂ>", HitVoiceSymElementGroup.TaU, "無声化したﾂ", IsUnVoice: true);
    public static readonly HitVoiceSymElement ナ = new("ﾅ", HitVoiceSymElementGroup.Na);
    public static readonly HitVoiceSymElement ニ = new("ﾆ", HitVoiceSymElementGroup.Na);
    public static readonly HitVoiceSymElement ヌ = new("ﾇ", HitVoiceSymElementGroup.Na);
    public static readonly HitVoiceSymElement ネ = new("ﾈ", HitVoiceSymElementGroup.Na);
    public static readonly HitVoiceSymElement ノ = new("ﾉ", HitVoiceSymElementGroup.Na);
    public static readonly HitVoiceSymElement ハ = new("ﾊ", HitVoiceSymElementGroup.Ha);
    public static readonly HitVoiceSymElement ヒ = new("ﾋ", HitVoiceSymElementGroup.Ha);
    public static readonly HitVoiceSymElement フ = new("ﾌ", HitVoiceSymElementGroup.Ha);
    public static readonly HitVoiceSymElement ヘ = new("ﾍ", HitVoiceSymElementGroup.Ha);
    public static readonly HitVoiceSymElement ホ = new("ﾎ", HitVoiceSymElementGroup.Ha);
    public static readonly HitVoiceSymElement ヒu = new("ﾋ>", HitVoiceSymElementGroup.HaU, "無声化したﾋ", IsUnVoice: true);
    public static readonly HitVoiceSymElement フu = new("ﾌ>", HitVoiceSymElementGroup.HaU, "無声化したﾌ", IsUnVoice: true);
    public static readonly HitVoiceSymElement マ = new("ﾏ", HitVoiceSymElementGroup.Ma);
    public static readonly HitVoiceSymElement ミ = new("ﾐ", HitVoiceSymElementGroup.Ma);
    public static readonly HitVoiceSymElement ム = new("ﾑ", HitVoiceSymElementGroup.Ma);
    public static readonly HitVoiceSymElement メ = new("ﾒ", HitVoiceSymElementGroup.Ma);
    public static readonly HitVoiceSymElement モ = new("ﾓ", HitVoiceSymElementGroup.Ma);
    /// <summary>
    /// The Ya group has no i entry, and Line13 leaves that column null.
    /// </summary>
    public static readonly HitVoiceSymElement ヤ = new("ﾔ", HitVoiceSymElementGroup.Ya);
    public static readonly HitVoiceSymElement ユ = new("ﾕ", HitVoiceSymElementGroup.Ya);
    /// <summary>
    /// イェ is a two-character Value, "ｲ" plus small "ｪ", filed under Ya rather than under the A row.
    /// In Line13 it fills the e column.
    /// </summary>
    public static readonly HitVoiceSymElement イェ = new("ｲｪ", HitVoiceSymElementGroup.Ya);
    public static readonly HitVoiceSymElement ヨ = new("ﾖ", HitVoiceSymElementGroup.Ya);
    public static readonly HitVoiceSymElement ラ = new("ﾗ", HitVoiceSymElementGroup.Ra);
    public static readonly HitVoiceSymElement リ = new("ﾘ", HitVoiceSymElementGroup.Ra);
    public static readonly HitVoiceSymElement ル = new("ﾙ", HitVoiceSymElementGroup.Ra);
    public static readonly HitVoiceSymElement レ = new("ﾚ", HitVoiceSymElementGroup.Ra);
    public static readonly HitVoiceSymElement ロ = new("ﾛ", HitVoiceSymElementGroup.Ra);
    /// <summary>
    /// ン is filed in group Wa alongside ワ and ヲ rather than in a group of its own.
    /// </summary>
    public static readonly HitVoiceSymElement ワ = new("ﾜ", HitVoiceSymElementGroup.Wa);
    public static readonly HitVoiceSymElement ヲ = new("ｦ", HitVoiceSymElementGroup.Wa);
    public static readonly HitVoiceSymElement ン = new("ﾝ", HitVoiceSymElementGroup.Wa);
    /// <summary>
    /// Voiced kana are written as the base character followed by the half-width dakuten, so their
    /// Value is two characters. For example, ガ is "ｶﾞ" and begins with カ's "ｶ".
    /// </summary>
    public static readonly HitVoiceSymElement ガ = new("ｶﾞ", HitVoiceSymElementGroup.Ga);
    public static readonly HitVoiceSymElement ギ = new("ｷﾞ", HitVoiceSymElementGroup.Ga);
    public static readonly HitVoiceSymElement グ = new("ｸﾞ", HitVoiceSymElementGroup.Ga);
    public static readonly HitVoiceSymElement ゲ = new("ｹﾞ", HitVoiceSymElementGroup.Ga);
    public static readonly HitVoiceSymElement ゴ = new("ｺﾞ", HitVoiceSymElementGroup.Ga);
    /// <summary>
    /// Nasal entries use the half-width handakuten in place of the dakuten, so ガn is "ｶﾟ" where ガ
    /// is "ｶﾞ". They carry group GaN and IsNasal true, and the description names the voiced kana
    /// they stand for.
    /// </summary>
    public static readonly HitVoiceSymElement ガn = new("ｶﾟ", HitVoiceSymElementGroup.GaN, "鼻濁音化したｶﾞ", IsNasal: true);
    public static readonly HitVoiceSymElement ギn = new("ｷﾟ", HitVoiceSymElementGroup.GaN, "鼻濁音化したｷﾞ", IsNasal: true);
    public static readonly HitVoiceSymElement グn = new("ｸﾟ", HitVoiceSymElementGroup.GaN, "鼻濁音化したｸﾞ", IsNasal: true);
    public static readonly HitVoiceSymElement ゲn = new("ｹﾟ", HitVoiceSymElementGroup.GaN, "鼻濁音化したｹﾞ", IsNasal: true);
    public static readonly HitVoiceSymElement ゴn = new("ｺﾟ", HitVoiceSymElementGroup.GaN, "鼻濁音化したｺﾞ", IsNasal: true);
    public static readonly HitVoiceSymElement ザ = new("ｻﾞ", HitVoiceSymElementGroup.Za);
    public static readonly HitVoiceSymElement ジ = new("ｼﾞ", HitVoiceSymElementGroup.Za);
    public static readonly HitVoiceSymElement ズ = new("ｽﾞ", HitVoiceSymElementGroup.Za);
    public static readonly HitVoiceSymElement ゼ = new("ｾﾞ", HitVoiceSymElementGroup.Za);
    public static readonly HitVoiceSymElement ゾ = new("ｿﾞ", HitVoiceSymElementGroup.Za);
    public static readonly HitVoiceSymElement ダ = new("ﾀﾞ", HitVoiceSymElementGroup.Da);
    public static readonly HitVoiceSymElement ヂ = new("ﾁﾞ", HitVoiceSymElementGroup.Da);
    public static readonly HitVoiceSymElement ヅ = new("ﾂﾞ", HitVoiceSymElementGroup.Da);
    public static readonly HitVoiceSymElement デ = new("ﾃﾞ", HitVoiceSymElementGroup.Da);
    public static readonly HitVoiceSymElement ド = new("ﾄﾞ", HitVoiceSymElementGroup.Da);
    public static readonly HitVoiceSymElement バ = new("ﾊﾞ", HitVoiceSymElementGroup.Ba);
    public static readonly HitVoiceSymElement ビ = new("ﾋﾞ", HitVoiceSymElementGroup.Ba);
    public static readonly HitVoiceSymElement ブ = new("ﾌﾞ", HitVoiceSymElementGroup.Ba);
    public static readonly HitVoiceSymElement ベ = new("ﾍﾞ", HitVoiceSymElementGroup.Ba);
    public static readonly HitVoiceSymElement ボ = new("ﾎﾞ", HitVoiceSymElementGroup.Ba);
    public static readonly HitVoiceSymElement パ = new("ﾊﾟ", HitVoiceSymElementGroup.Pa);
    public static readonly HitVoiceSymElement ピ = new("ﾋﾟ", HitVoiceSymElementGroup.Pa);
    public static readonly HitVoiceSymElement プ = new("ﾌﾟ", HitVoiceSymElementGroup.Pa);
    public static readonly HitVoiceSymElement ペ = new("ﾍﾟ", HitVoiceSymElementGroup.Pa);
    public static readonly HitVoiceSymElement ポ = new("ﾎﾟ", HitVoiceSymElementGroup.Pa);
    /// <summary>
    /// Unvoiced Pa-row entries append "&gt;" after a two-character voiced base, so their Value is
    /// three characters: "ﾋ", the handakuten and "&gt;".
    /// </summary>
    public static readonly HitVoiceSymElement ピu = new("ﾋﾟ>", HitVoiceSymElementGroup.PaU, "無声化したﾋﾟ", IsUnVoice: true);
    public static readonly HitVoiceSymElement プu = new("ﾌﾟ>", HitVoiceSymElementGroup.PaU, "無声化したﾌﾟ", IsUnVoice: true);
    /// <summary>
    /// From here on, contracted and foreign-sound syllables combine a base kana with a small
    /// half-width vowel or small ya, yu or yo. Groups such as Uy, Kiy and Kuy keep each base
    /// consonant separate.
    /// </summary>
    public static readonly HitVoiceSymElement ウァ = new("ｳｧ", HitVoiceSymElementGroup.Uy);
    public static readonly HitVoiceSymElement ウィ = new("ｳｨ", HitVoiceSymElementGroup.Uy);
    public static readonly HitVoiceSymElement ウェ = new("ｳｪ", HitVoiceSymElementGroup.Uy);
    public static readonly HitVoiceSymElement ウォ = new("ｳｫ", HitVoiceSymElementGroup.Uy);
    /// <summary>
    /// Values overlap as prefixes. For example, "ｷ" begins "ｷｬ", "ｷ&gt;", "ｷﾞ" and "ｷﾟｬ", so the
    /// same leading text of a symbol string can belong to several entries, and which one matches
    /// depends on how many characters are compared.
    /// </summary>
    public static readonly HitVoiceSymElement キャ = new("ｷｬ", HitVoiceSymElementGroup.Kiy);
    public static readonly HitVoiceSymElement キュ = new("ｷｭ", HitVoiceSymElementGroup.Kiy);
    public static readonly HitVoiceSymElement キョ = new("ｷｮ", HitVoiceSymElementGroup.Kiy);
    public static readonly HitVoiceSymElement クァ = new("ｸｧ", HitVoiceSymElementGroup.Kuy);
    public static readonly HitVoiceSymElement クィ = new("ｸｨ", HitVoiceSymElementGroup.Kuy);
    public static readonly HitVoiceSymElement クェ = new("ｸｪ", HitVoiceSymElementGroup.Kuy);
    public static readonly HitVoiceSymElement クォ = new("ｸｫ", HitVoiceSymElementGroup.Kuy);
    public static readonly HitVoiceSymElement シャ = new("ｼｬ", HitVoiceSymElementGroup.Siy);
    public static readonly HitVoiceSymElement シュ = new("ｼｭ", HitVoiceSymElementGroup.Siy);
    public static readonly HitVoiceSymElement シェ = new("ｼｪ", HitVoiceSymElementGroup.Siy);
    public static readonly HitVoiceSymElement ショ = new("ｼｮ", HitVoiceSymElementGroup.Siy);
    /// <summary>
    /// シュu is the single unvoiced contracted entry. It appends "&gt;" to "ｼｭ" and has its own
    /// group, SiyU, separate from シャ to ショ.
    /// </summary>
    public static readonly HitVoiceSymElement シュu = new("ｼｭ>", HitVoiceSymElementGroup.SiyU, "無声化したｼｭ", IsUnVoice: true);
    public static readonly HitVoiceSymElement スィ = new("ｽｨ", HitVoiceSymElementGroup.Suy);
    public static readonly HitVoiceSymElement チャ = new("ﾁｬ", HitVoiceSymElementGroup.Tiy);
    public static readonly HitVoiceSymElement チュ = new("ﾁｭ", HitVoiceSymElementGroup.Tiy);
    public static readonly HitVoiceSymElement チェ = new("ﾁｪ", HitVoiceSymElementGroup.Tiy);
    public static readonly HitVoiceSymElement チョ = new("ﾁｮ", HitVoiceSymElementGroup.Tiy);
    public static readonly HitVoiceSymElement ツァ = new("ﾂｧ", HitVoiceSymElementGroup.Tuy);
    public static readonly HitVoiceSymElement ツィ = new("ﾂｨ", HitVoiceSymElementGroup.Tuy);
    public static readonly HitVoiceSymElement ツェ = new("ﾂｪ", HitVoiceSymElementGroup.Tuy);
    public static readonly HitVoiceSymElement ツォ = new("ﾂｫ", HitVoiceSymElementGroup.Tuy);
    public static readonly HitVoiceSymElement ティ = new("ﾃｨ", HitVoiceSymElementGroup.Tey);
    public static readonly HitVoiceSymElement テュ = new("ﾃｭ", HitVoiceSymElementGroup.Tey);
    public static readonly HitVoiceSymElement トゥ = new("ﾄｩ", HitVoiceSymElementGroup.Toy);
    public static readonly HitVoiceSymElement ニャ = new("ﾆｬ", HitVoiceSymElementGroup.Niy);
    public static readonly HitVoiceSymElement ニュ = new("ﾆｭ", HitVoiceSymElementGroup.Niy);
    public static readonly HitVoiceSymElement ニョ = new("ﾆｮ", HitVoiceSymElementGroup.Niy);
    public static readonly HitVoiceSymElement ヒャ = new("ﾋｬ", HitVoiceSymElementGroup.Hiy);
    public static readonly HitVoiceSymElement ヒュ = new("ﾋｭ", HitVoiceSymElementGroup.Hiy);
    public static readonly HitVoiceSymElement ヒェ = new("ﾋｪ", HitVoiceSymElementGroup.Hiy);
    public static readonly HitVoiceSymElement ヒョ = new("ﾋｮ", HitVoiceSymElementGroup.Hiy);
    public static readonly HitVoiceSymElement ファ = new("ﾌｧ", HitVoiceSymElementGroup.Huy);
    public static readonly HitVoiceSymElement フィ = new("ﾌｨ", HitVoiceSymElementGroup.Huy);
    public static readonly HitVoiceSymElement フュ = new("ﾌｭ", HitVoiceSymElementGroup.Huy);
    public static readonly HitVoiceSymElement フェ = new("ﾌｪ", HitVoiceSymElementGroup.Huy);
    public static readonly HitVoiceSymElement フォ = new("ﾌｫ", HitVoiceSymElementGroup.Huy);
    public static readonly HitVoiceSymElement ミャ = new("ﾐｬ", HitVoiceSymElementGroup.Miy);
    public static readonly HitVoiceSymElement ミュ = new("ﾐｭ", HitVoiceSymElementGroup.Miy);
    public static readonly HitVoiceSymElement ミョ = new("ﾐｮ", HitVoiceSymElementGroup.Miy);
    public static readonly HitVoiceSymElement リャ = new("ﾘｬ", HitVoiceSymElementGroup.Riy);
    public static readonly HitVoiceSymElement リュ = new("ﾘｭ", HitVoiceSymElementGroup.Riy);
    public static readonly HitVoiceSymElement リョ = new("ﾘｮ", HitVoiceSymElementGroup.Riy);
    /// <summary>
    /// The ヴ entries are built from "ｳ" plus the dakuten, giving three-character Values for ヴァ, ヴィ,
    /// ヴェ and ヴォ and two characters for ヴ itself. All five share group Vy, and Line38 places ヴ in
    /// the u column.
    /// </summary>
    public static readonly HitVoiceSymElement ヴァ = new("ｳﾞｧ", HitVoiceSymElementGroup.Vy);
    public static readonly HitVoiceSymElement ヴィ = new("ｳﾞｨ", HitVoiceSymElementGroup.Vy);
    public static readonly HitVoiceSymElement ヴ = new("ｳﾞ", HitVoiceSymElementGroup.Vy);
    public static readonly HitVoiceSymElement ヴェ = new("ｳﾞｪ", HitVoiceSymElementGroup.Vy);
    public static readonly HitVoiceSymElement ヴォ = new("ｳﾞｫ", HitVoiceSymElementGroup.Vy);
    /// <summary>
    /// ギャ, ギュ and ギョ are the voiced base "ｷﾞ" plus a small ya, yu or yo, so each Value is three
    /// characters long.
    /// </summary>
    public static readonly HitVoiceSymElement ギャ = new("ｷﾞｬ", HitVoiceSymElementGroup.Giy);
    public static readonly HitVoiceSymElement ギュ = new("ｷﾞｭ", HitVoiceSymElementGroup.Giy);
    public static readonly HitVoiceSymElement ギョ = new("ｷﾞｮ", HitVoiceSymElementGroup.Giy);
    public static readonly HitVoiceSymElement ギャn = new("ｷﾟｬ", HitVoiceSymElementGroup.Giy);
    public static readonly HitVoiceSymElement ギュn = new("ｷﾟｭ", HitVoiceSymElementGroup.Giy);
    public static readonly HitVoiceSymElement ギョn = new("ｷﾟｮ", HitVoiceSymElementGroup.Giy);
    /// <summary>
    /// グァ is the only entry in group Guy, and Line41 places it in column 0 with the other four
    /// columns null.
    /// </summary>
    public static readonly HitVoiceSymElement グァ = new("ｸﾞｧ", HitVoiceSymElementGroup.Guy);
    public static readonly HitVoiceSymElement ジャ = new("ｼﾞｬ", HitVoiceSymElementGroup.Ziy);
    public static readonly HitVoiceSymElement ジュ = new("ｼﾞｭ", HitVoiceSymElementGroup.Ziy);
    public static readonly HitVoiceSymElement ジェ = new("ｼﾞｪ", HitVoiceSymElementGroup.Ziy);
    public static readonly HitVoiceSymElement ジョ = new("ｼﾞｮ", HitVoiceSymElementGroup.Ziy);
    public static readonly HitVoiceSymElement ズィ = new("ｽﾞｨ", HitVoiceSymElementGroup.Zuy);
    public static readonly HitVoiceSymElement ディ = new("ﾃﾞｨ", HitVoiceSymElementGroup.Dey);
    public static readonly HitVoiceSymElement デュ = new("ﾃﾞｭ", HitVoiceSymElementGroup.Dey);
    public static readonly HitVoiceSymElement ドゥ = new("ﾄﾞｩ", HitVoiceSymElementGroup.Duy);
    public static readonly HitVoiceSymElement ビャ = new("ﾋﾞｬ", HitVoiceSymElementGroup.Biy);
    public static readonly HitVoiceSymElement ビュ = new("ﾋﾞｭ", HitVoiceSymElementGroup.Biy);
    public static readonly HitVoiceSymElement ビョ = new("ﾋﾞｮ", HitVoiceSymElementGroup.Biy);
    public static readonly HitVoiceSymElement ピャ = new("ﾋﾟｬ", HitVoiceSymElementGroup.Piy);
    public static readonly HitVoiceSymElement ピュ = new("ﾋﾟｭ", HitVoiceSymElementGroup.Piy);
    public static readonly HitVoiceSymElement ピョ = new("ﾋﾟｮ", HitVoiceSymElementGroup.Piy);
    /// <summary>
    /// ッ and ー form group Pronounce. Each is a single character with no description and no flags.
    /// </summary>
    public static readonly HitVoiceSymElement ッ = new("ｯ", HitVoiceSymElementGroup.Pronounce);
    public static readonly HitVoiceSymElement ー = new("ｰ", HitVoiceSymElementGroup.Pronounce);

    /// <summary>
    /// The entries from here on are markup rather than kana. Each has a Japanese Description naming
    /// its role, for example アクセント記号 for the accent mark written as an apostrophe.
    /// </summary>
    public static readonly HitVoiceSymElement Accent = new("'", HitVoiceSymElementGroup.Accent, "アクセント記号");
    /// <summary>
    /// PhraseSplitter and WordSplitter share group Splitter, so only Value tells them apart: "|"
    /// separates phrases and "/" separates bunsetsu. The pause, speed and pitch descriptions below
    /// refer to the phrase separator "|".
    /// </summary>
    public static readonly HitVoiceSymElement PhraseSplitter = new("|", HitVoiceSymElementGroup.Splitter, "フレーズ区切り");
    public static readonly HitVoiceSymElement WordSplitter = new("/", HitVoiceSymElementGroup.Splitter, "文節区切り");
    /// <summary>
    /// UnVoice is the standalone "&gt;" mark. The same character also ends the Value of every
    /// unvoiced kana entry above, such as "ｽ&gt;".
    /// </summary>
    public static readonly HitVoiceSymElement UnVoice = new(">", HitVoiceSymElementGroup.UnVoice, "無声化記号");
    /// <summary>
    /// Eol and Question share group Eol and differ only in Value and Description: "." ends a
    /// statement and "?" ends a question.
    /// </summary>
    public static readonly HitVoiceSymElement Eol = new(".", HitVoiceSymElementGroup.Eol, "文末記号");
    public static readonly HitVoiceSymElement Question = new("?", HitVoiceSymElementGroup.Eol, "疑問文末記号");

    /// <summary>
    /// The ten pause marks share group Pause, and each Value is a bare digit. Their identical
    /// description says a pause is allowed only at the start or right after a phrase separator. The
    /// record just stores that text, and nothing in this type checks where a symbol appears.
    /// </summary>
    public static readonly HitVoiceSymElement Pause0 = new("0", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause1 = new("1", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause2 = new("2", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause3 = new("3", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause4 = new("4", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause5 = new("5", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause6 = new("6", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause7 = new("7", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause8 = new("8", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement Pause9 = new("9", HitVoiceSymElementGroup.Pause, "ポーズ。先頭かフレーズ区切りの後のみ可");

    /// <summary>
    /// Speed codes are "S" followed by a digit. Per the descriptions, S0 is the fastest and S9 the
    /// slowest, and they follow the same start-or-after-phrase-separator rule as pauses. The digit
    /// after "S" is also the Value of a pause mark, so "S3" ends with Pause3's "3".
    /// </summary>
    public static readonly HitVoiceSymElement S0 = new("S0", HitVoiceSymElementGroup.Speed, "フレーズスピード最速。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S1 = new("S1", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S2 = new("S2", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S3 = new("S3", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S4 = new("S4", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S5 = new("S5", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S6 = new("S6", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S7 = new("S7", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S8 = new("S8", HitVoiceSymElementGroup.Speed, "フレーズスピード。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement S9 = new("S9", HitVoiceSymElementGroup.Speed, "フレーズスピード最遅。先頭かフレーズ区切りの後のみ可");

    /// <summary>
    /// Pitch codes are "P" followed by a digit, with the scale rising with the digit: P0 is the
    /// lowest and P9 the highest, the opposite direction from how speed reads against S0 fastest.
    /// </summary>
    public static readonly HitVoiceSymElement P0 = new("P0", HitVoiceSymElementGroup.Pitch, "フレーズピッチ最低。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P1 = new("P1", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P2 = new("P2", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P3 = new("P3", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P4 = new("P4", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P5 = new("P5", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P6 = new("P6", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P7 = new("P7", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P8 = new("P8", HitVoiceSymElementGroup.Pitch, "フレーズピッチ。先頭かフレーズ区切りの後のみ可");
    public static readonly HitVoiceSymElement P9 = new("P9", HitVoiceSymElementGroup.Pitch, "フレーズピッチ最高。先頭かフレーズ区切りの後のみ可");

    /// <summary>
    /// Each kana LineN array is a row indexed by vowel column: 0 is a, 1 is i, 2 is u, 3 is e and 4
    /// is o, so Line2[2] is ク. The arrays hold the field references declared above, so they must
    /// stay below every symbol they list, because a static initializer that reads a field declared
    /// later sees null.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line1 = { ア, イ, ウ, エ, オ };
    public static readonly HitVoiceSymElement[] Line2 = { カ, キ, ク, ケ, コ };
    /// <summary>
    /// Rows for unvoiced variants keep the five-column layout with null where no variant exists.
    /// For example, Line3[1] is キu and Line3[0] is null, so any code reading these rows meets null
    /// cells.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line3 = { null, キu, クu, null, null, };
    public static readonly HitVoiceSymElement[] Line4 = { サ, シ, ス, セ, ソ, };
    public static readonly HitVoiceSymElement[] Line5 = { null, シu, スu, null, null, };
    public static readonly HitVoiceSymElement[] Line6 = { タ, チ, ツ, テ, ト, };
    public static readonly HitVoiceSymElement[] Line7 = { null, チu, ツu, null, null, };
    public static readonly HitVoiceSymElement[] Line8 = { ナ, ニ, ヌ, ネ, ノ, };
    public static readonly HitVoiceSymElement[] Line9 = { ハ, ヒ, フ, ヘ, ホ, };
    public static readonly HitVoiceSymElement[] Line11 = { null, ヒu, フu, null, null, };
    public static readonly HitVoiceSymElement[] Line12 = { マ, ミ, ム, メ, モ, };
    /// <summary>
    /// Line13 keeps the vowel columns by placing null in the i column and イェ in the e column.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line13 = { ヤ, null, ユ, イェ, ヨ, };
    public static readonly HitVoiceSymElement[] Line14 = { ラ, リ, ル, レ, ロ, };
    /// <summary>
    /// Line15 has three entries with no null padding, so its indices do not follow the vowel
    /// columns: index 1 is ヲ and index 2 is ン.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line15 = { ワ, ヲ, ン };
    public static readonly HitVoiceSymElement[] Line16 = { ガ, ギ, グ, ゲ, ゴ, };
    /// <summary>
    /// Line17 lines up the nasal entries under the same columns as Line16, so Line16[i] and
    /// Line17[i] are the voiced and nasal forms of the same syllable for each i from 0 to 4.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line17 = { ガn, ギn, グn, ゲn, ゴn, };
    public static readonly HitVoiceSymElement[] Line18 = { ザ, ジ, ズ, ゼ, ゾ, };
    public static readonly HitVoiceSymElement[] Line19 = { ダ, ヂ, ヅ, デ, ド, };
    public static readonly HitVoiceSymElement[] Line20 = { バ, ビ, ブ, ベ, ボ, };
    public static readonly HitVoiceSymElement[] Line21 = { パ, ピ, プ, ペ, ポ, };
    public static readonly HitVoiceSymElement[] Line22 = { null, ピu, プu, null, null, };
    public static readonly HitVoiceSymElement[] Line23 = { ウァ, ウィ, null, ウェ, ウォ, };
    public static readonly HitVoiceSymElement[] Line24 = { キャ, null, キュ, null, キョ, };
    public static readonly HitVoiceSymElement[] Line25 = { クァ, クィ, null, クェ, クォ, };
    public static readonly HitVoiceSymElement[] Line26 = { シャ, null, シュ, シェ, ショ, };
    /// <summary>
    /// Line27 holds a single symbol, シュu, in the u column, matching シュ's position in Line26.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line27 = { null, null, シュu, null, null, };
    public static readonly HitVoiceSymElement[] Line28 = { null, スィ, null, null, null, };
    public static readonly HitVoiceSymElement[] Line29 = { チャ, null, チュ, チェ, チョ, };
    public static readonly HitVoiceSymElement[] Line30 = { ツァ, ツィ, null, ツェ, ツォ, };
    public static readonly HitVoiceSymElement[] Line31 = { null, ティ, テュ, null, null, };
    public static readonly HitVoiceSymElement[] Line32 = { null, トゥ, null, null, null, };
    public static readonly HitVoiceSymElement[] Line33 = { ニャ, null, ニュ, null, ニョ, };
    public static readonly HitVoiceSymElement[] Line34 = { ヒャ, null, ヒュ, ヒェ, ヒョ, };
    public static readonly HitVoiceSymElement[] Line35 = { ファ, フィ, フュ, フェ, フォ, };
    public static readonly HitVoiceSymElement[] Line36 = { ミャ, null, ミュ, null, ミョ, };
    public static readonly HitVoiceSymElement[] Line37 = { リャ, null, リュ, null, リョ, };
    public static readonly HitVoiceSymElement[] Line38 = { ヴァ, ヴィ, ヴ, ヴェ, ヴォ, };
    public static readonly HitVoiceSymElement[] Line39 = { ギャ, null, ギュ, null, ギョ, };
    /// <summary>
    /// Line40 aligns with Line39 column by column, so index 0 pairs ギャ with ギャn, index 2 pairs ギュ
    /// with ギュn, and index 4 pairs ギョ with ギョn.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line40 = { ギャn, null, ギュn, null, ギョn, };
    public static readonly HitVoiceSymElement[] Line41 = { グァ, null, null, null, null, };
    public static readonly HitVoiceSymElement[] Line42 = { ジャ, null, ジュ, ジェ, ジョ, };
    public static readonly HitVoiceSymElement[] Line43 = { null, ズィ, null, null, null, };
    public static readonly HitVoiceSymElement[] Line44 = { null, ディ, デュ, null, null, };
    public static readonly HitVoiceSymElement[] Line45 = { null, null, ドゥ, null, null, };
    public static readonly HitVoiceSymElement[] Line46 = { ビャ, null, ビュ, null, ビョ, };
    public static readonly HitVoiceSymElement[] Line47 = { ピャ, null, ピュ, null, ピョ, };
    /// <summary>
    /// From here on, the rows are not vowel grids. Line48 to Line51 each hold a pair of related
    /// marks, and Line52 to Line54 hold ten entries where the index equals the digit in the Value,
    /// so Line53[7] is S7 and Line54[0] is P0.
    /// </summary>
    public static readonly HitVoiceSymElement[] Line48 = { ッ, ー };
    public static readonly HitVoiceSymElement[] Line49 = { Accent, UnVoice };
    public static readonly HitVoiceSymElement[] Line50 = { PhraseSplitter, WordSplitter };
    public static readonly HitVoiceSymElement[] Line51 = { Eol, Question };
    public static readonly HitVoiceSymElement[] Line52 = { Pause0, Pause1, Pause2, Pause3, Pause4, Pause5, Pause6, Pause7, Pause8, Pause9 };
    public static readonly HitVoiceSymElement[] Line53 = { S0, S1, S2, S3, S4, S5, S6, S7, S8, S9 };
    public static readonly HitVoiceSymElement[] Line54 = { P0, P1, P2, P3, P4, P5, P6, P7, P8, P9 };

    /// <summary>
    /// All is one array created when the type initializes and returned by the getter on every call.
    /// It lists every symbol field above exactly once, with no null cells, grouped roughly row by
    /// row. Its order differs from the declarations in places: キu and クu come before コ, and
    /// PhraseSplitter and WordSplitter come before UnVoice. An index into All therefore matches
    /// neither a declaration position nor a LineN column.
    /// </summary>
    public static HitVoiceSymElement[] All { get; } = {
        ア, イ, ウ, エ, オ,
        カ, キ, ク, ケ, キu, クu, コ,
        サ, シ, ス, セ, ソ, シu, スu,
        タ, チ, ツ, テ, ト, チu, ツu,
        ナ, ニ, ヌ, ネ, ノ,
        ハ, ヒ, フ, ヘ, ホ, ヒu, フu,
        マ, ミ, ム, メ, モ,
        ヤ, ユ, イェ, ヨ,
        ラ, リ, ル, レ, ロ,
        ワ, ヲ, ン,
        ガ, ギ, グ, ゲ, ゴ, ガn, ギn, グn, ゲn, ゴn,
        ザ, ジ, ズ, ゼ, ゾ,
        ダ, ヂ, ヅ, デ, ド,
        バ, ビ, ブ, ベ, ボ,
        パ, ピ, プ, ペ, ポ, ピu, プu,
        ウァ, ウィ, ウェ, ウォ,

        キャ, キュ, キョ,
        クァ, クィ, クェ, クォ,
        シャ, シュ, シェ, ショ, シュu,
        スィ,
        チャ, チュ, チェ, チョ,
        ツァ, ツィ, ツェ, ツォ,
        ティ, テュ,
        トゥ,
        ニャ, ニュ, ニョ,

        ヒャ, ヒュ, ヒェ, ヒョ,
        ファ, フィ, フュ, フェ, フォ,

        ミャ, ミュ, ミョ,
        リャ, リュ, リョ,
        ヴァ, ヴィ, ヴ, ヴェ, ヴォ,

        ギャ, ギュ, ギョ, ギャn, ギュn, ギョn,
        グァ,
        ジャ, ジュ, ジェ, ジョ,
        ズィ,
        ディ, デュ,
        ドゥ,
        ビャ, ビュ, ビョ,
        ピャ, ピュ, ピョ,
        ッ, ー,
        Accent, PhraseSplitter, WordSplitter, UnVoice, Eol, Question, Pause0, Pause1, Pause2, Pause3, Pause4, Pause5, Pause6, Pause7, Pause8, Pause9, S0, S1, S2, S3, S4, S5, S6, S7, S8, S9, P0, P1, P2, P3, P4, P5, P6, P7, P8, P9
    };
}
