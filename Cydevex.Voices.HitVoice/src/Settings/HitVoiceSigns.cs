/*
 * Holds fixed tables of symbol characters: one default string, ten grouped string arrays, and
 * parallel arrays that pair each symbol with a SignGroup value. The combined arrays are built from
 * the group arrays when the type initializes. Static property initializers run top to bottom, so
 * each derived list must stay below the lists it reads; moving one above them would make it read a
 * null array and fail type initialization.
 */
using System.Linq;

namespace Cydevex.Voices.HitVoice.Settings
{
    public static class HitVoiceSigns
    {
        /// <summary>
        /// One unseparated string rather than an array. It has every symbol of Sign0 to Sign4, only
        /// some symbols of Sign6 to Sign9, and none of Sign5's box-drawing lines.
        /// </summary>
        public static string DefaultValue { get; } = "■□▲△▼▽◆◇○◎●☆★◯〇①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩ㍉㌔㌢㍍㌘㌧㌃㌶㍑㍗㌍㌦㌣㌫㍊㌻Å㎜㎝㎞㎎㎏㎡㏄°′″℃￥￠＄￡％‰㍾㍽㍼㍻㏍№℡㊨㊧㊤㊥㊦㈱㈲㈹－＋＜＝＞±≪≫×÷（）＃＆＊＠↑→↓←※〒〓♪♭♯〆♂♀‐／";
        public static string[] Sign0 { get; } = new[] { "■", "□", "▲", "△", "▼", "▽", "◆", "◇", "○", "◎", "●", "☆", "★", "◯", "〇" };
        public static string[] Sign1 { get; } = new[] {
            "①", "②", "③", "④", "⑤", "⑥", "⑦", "⑧", "⑨", "⑩", "⑪", "⑫", "⑬", "⑭", "⑮", "⑯", "⑰", "⑱", "⑲",
            "⑳", "Ⅰ", "Ⅱ", "Ⅲ", "Ⅳ", "Ⅴ", "Ⅵ", "Ⅶ", "Ⅷ", "Ⅸ", "Ⅹ" };
        public static string[] Sign2 { get; } = new[] { "㍉", "㌔", "㌢", "㍍", "㌘", "㌧", "㌃", "㌶", "㍑", "㍗", "㌍", "㌦", "㌣", "㌫", "㍊", "㌻", "Å", "㎜", "㎝", "㎞", "㎎", "㎏", "㎡", "㏄", "°", "′", "″", "℃", "￥", "￠", "＄", "￡", "％", "‰", };
        public static string[] Sign3 { get; } = new[] { "㍾", "㍽", "㍼", "㍻" };
        public static string[] Sign4 { get; } = new[] { "㏍", "№", "℡", "㊨", "㊧", "㊤", "㊥", "㊦", "㈱", "㈲", "㈹" };
        public static string[] Sign5 { get; } = new[]
        {
            "─", "━", "│", "┃", "┌", "┏", "┐", "┓", "└", "┗", "┘", "┛", "├", "┝", "┠", "┣", "┤", "┥", "┨", "┫", "┬",
            "┯", "┰", "┳", "┴", "┷", "┸", "┻", "┼", "┿", "╂", "╋"
        };

        public static string[] Sign6 { get; } = new[]
        {
            "－", "＋", "＜", "＝", "＞", "±", "≪", "≫", "×", "÷", "∀", "∂", "∃", "∇", "∈", "∋", "√", "∝", "∠", "∧", "∨",
            "∩", "∪", "∫", "∬", "∴", "∵", "∽", "≒", "≠", "≡", "≦", "≧", "⊂", "⊃", "⊆", "⊇", "⊥", "⌒", "⇒", "⇔", "￢", "∞",
            "Σ", "∟", "∮", "⊿"
        };

        public static string[] Sign7 { get; } = new[] {
            "〝", "〟", "（", "）", "［", "］", "｛", "｝", "‘", "’", "“", "”", "〈", "〉", "《", "》", "「", "」", "『",
            "』", "【", "】", "〔", "〕"
        };

        public static string[] Sign8 { get; } = new[]
        {
            "＃", "＆", "＊", "＠", "↑", "→", "↓", "←", "§", "¶", "†", "‡", "※", "〒", "〓", "♪", "♭", "♯", "〆", "♂", "♀",
        };
        public static string[] Sign9 { get; } = new[]
        {
            "‐", "゛", "゜", "！", "，", "、", "．", "。", "／", "：", "；", "？", "＼", "＾", "＿", "｀", "｜", "～", "¨",
            "￣", "´", "〃", "∥", "・", "‥", "…", "仝", "ゞ", "ゝ", "ヾ", "ヽ", "々", "―"
        };

        /// <summary>
        /// Concatenates the ten group arrays in order Sign0 through Sign9 into a new array, so each
        /// group's symbols appear as one contiguous run.
        /// </summary>
        public static string[] SignAll { get; } =
        [
            .. Sign0, .. Sign1, .. Sign2, .. Sign3, .. Sign4, .. Sign5, .. Sign6, .. Sign7, .. Sign8, .. Sign9,
        ];
        /// <summary>
        /// Select keeps source order and makes one item per symbol, all tagged with the same group.
        /// For example, Sign3's four era symbols become four Eras items.
        /// </summary>
        public static SignItem[] SignItems0 { get; } = Sign0.Select(s => new SignItem(SignGroup.Shapes, s)).ToArray();
        public static SignItem[] SignItems1 { get; } = Sign1.Select(s => new SignItem(SignGroup.Numbers, s)).ToArray();
        public static SignItem[] SignItems2 { get; } = Sign2.Select(s => new SignItem(SignGroup.Units, s)).ToArray();
        public static SignItem[] SignItems3 { get; } = Sign3.Select(s => new SignItem(SignGroup.Eras, s)).ToArray();
        public static SignItem[] SignItems4 { get; } = Sign4.Select(s => new SignItem(SignGroup.Abbreviations, s)).ToArray();
        public static SignItem[] SignItems5 { get; } = Sign5.Select(s => new SignItem(SignGroup.BoxDrawing, s)).ToArray();
        public static SignItem[] SignItems6 { get; } = Sign6.Select(s => new SignItem(SignGroup.Mathematics, s)).ToArray();
        public static SignItem[] SignItems7 { get; } = Sign7.Select(s => new SignItem(SignGroup.Brackets, s)).ToArray();
        public static SignItem[] SignItems8 { get; } = Sign8.Select(s => new SignItem(SignGroup.Emoji, s)).ToArray();
        public static SignItem[] SignItems9 { get; } = Sign9.Select(s => new SignItem(SignGroup.Descriptions, s)).ToArray();
        /// <summary>
        /// Uses the same group order as SignAll, so index i names the same symbol in both arrays.
        /// Sign0 has 15 entries, so index 15 is "①" in each.
        /// </summary>
        public static SignItem[] SignItemsAll { get; } = [
            .. SignItems0, .. SignItems1, .. SignItems2, .. SignItems3, .. SignItems4, .. SignItems5, .. SignItems6, ..SignItems7, .. SignItems8, .. SignItems9,
        ];

    }
}
