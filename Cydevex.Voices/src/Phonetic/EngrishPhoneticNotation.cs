/*
 * A fixed table of English sound symbols, in which each entry pairs an IPA symbol with a LandHplus
 * code, a category and either an example word or a Japanese label. The entries are static
 * instances built with object initializers, and they are grouped into five public arrays by
 * category: 11 vowels, 5 diphthongs, 26 consonants, 3 suprasegmentals and 9 nuance marks. The
 * class has no lookup method. Any search over these entries has to cope with codes that repeat and
 * with codes that are prefixes of longer ones.
 */
namespace Cydevex.Voices.Phonetic
{
    /// <summary>
    /// The setters are private, so only code inside this class can set the properties, and outside
    /// callers see the shared static entries as read-only.
    /// </summary>
    public class EngrishPhoneticNotation
    {
        /// <summary>
        /// Category of the entry; in every entry below it matches the array that holds the entry.
        /// </summary>
        public Type Type { get; private set; }
        public string IPA { get; private set; }
        public string LandHplus { get; private set; }
        /// <summary>
        /// An English example word for sound entries; suprasegmental and nuance entries hold a
        /// Japanese label here instead.
        /// </summary>
        public string Exsample { get; private set; }

        internal static readonly EngrishPhoneticNotation _i = new EngrishPhoneticNotation() { IPA = "i", LandHplus = "i", Type = Type.Vowels, Exsample = "feel" };
        internal static readonly EngrishPhoneticNotation _ɪ = new EngrishPhoneticNotation() { IPA = "ɪ", LandHplus = "I", Type = Type.Vowels, Exsample = "fill" };
        internal static readonly EngrishPhoneticNotation _ɛ = new EngrishPhoneticNotation() { IPA = "ɛ", LandHplus = "E", Type = Type.Vowels, Exsample = "fell" };
        internal static readonly EngrishPhoneticNotation _æ = new EngrishPhoneticNotation() { IPA = "æ", LandHplus = "@", Type = Type.Vowels, Exsample = "cat" };
        internal static readonly EngrishPhoneticNotation _ɑ = new EngrishPhoneticNotation() { IPA = "ɑ", LandHplus = "A", Type = Type.Vowels, Exsample = "got" };
        internal static readonly EngrishPhoneticNotation _ʌ = new EngrishPhoneticNotation() { IPA = "ʌ", LandHplus = "^", Type = Type.Vowels, Exsample = "cut" };
        internal static readonly EngrishPhoneticNotation _ɔ = new EngrishPhoneticNotation() { IPA = "ɔ", LandHplus = "O", Type = Type.Vowels, Exsample = "fall" };
        internal static readonly EngrishPhoneticNotation _ʊ = new EngrishPhoneticNotation() { IPA = "ʊ", LandHplus = "U", Type = Type.Vowels, Exsample = "full" };
        internal static readonly EngrishPhoneticNotation _u = new EngrishPhoneticNotation() { IPA = "u", LandHplus = "u", Type = Type.Vowels, Exsample = "fool" };
        internal static readonly EngrishPhoneticNotation _ə = new EngrishPhoneticNotation() { IPA = "ə", LandHplus = "$", Type = Type.Vowels, Exsample = "allow" };
        /// <summary>
        /// E0 is the only two-character vowel code, and it begins with E, the code of _ɛ, so any
        /// matcher over LandHplus text must try E0 before E.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _ɜ = new EngrishPhoneticNotation() { IPA = "ɜ", LandHplus = "E0", Type = Type.Vowels, Exsample = "curt" };
        /// <summary>
        /// Static initializers run in text order, so each array has to stay below the fields it
        /// lists; moved above them, it would be filled with nulls. Indexes follow the listed order.
        /// </summary>
        public static readonly EngrishPhoneticNotation[] Vowels =
          {
            _i,
            _ɪ,
            _ɛ,
            _æ,
            _ɑ,
            _ʌ,
            _ɔ,
            _ʊ,
            _u,
            _ə,
            _ɜ
         };

        /// <summary>
        /// Diphthong codes join two letters with &amp;, as in e&amp;I. The IPA strings use a tie
        /// bar, so each one is three characters long rather than one.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _e͡ɪ = new EngrishPhoneticNotation() { IPA = "e͡ɪ", LandHplus = "e&I", Type = Type.Diphthongs, Exsample = "fail" };
        internal static readonly EngrishPhoneticNotation _ɔ͡ɪ = new EngrishPhoneticNotation() { IPA = "ɔ͡ɪ", LandHplus = "O&I", Type = Type.Diphthongs, Exsample = "foil" };
        internal static readonly EngrishPhoneticNotation _a͡ɪ = new EngrishPhoneticNotation() { IPA = "a͡ɪ", LandHplus = "a&I", Type = Type.Diphthongs, Exsample = "file" };
        internal static readonly EngrishPhoneticNotation _a͡ʊ = new EngrishPhoneticNotation() { IPA = "a͡ʊ", LandHplus = "a&U", Type = Type.Diphthongs, Exsample = "foul" };
        internal static readonly EngrishPhoneticNotation _o͡ʊ = new EngrishPhoneticNotation() { IPA = "o͡ʊ", LandHplus = "o&U", Type = Type.Diphthongs, Exsample = "goal" };
        public static readonly EngrishPhoneticNotation[] Diphthongs =
        {
            _e͡ɪ,
            _ɔ͡ɪ,
            _a͡ɪ,
            _a͡ʊ,
            _o͡ʊ
         };

        /// <summary>
        /// Consonant entries; most LandHplus codes are the same letter as the IPA symbol, and the
        /// rest use capitals or extra characters.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _j = new EngrishPhoneticNotation() { IPA = "j", LandHplus = "j", Type = Type.Consonants, Exsample = "yes" };
        internal static readonly EngrishPhoneticNotation _w = new EngrishPhoneticNotation() { IPA = "w", LandHplus = "w", Type = Type.Consonants, Exsample = "why" };
        /// <summary>
        /// R+ and r6 are multi-character codes, and both the ɻ and ɾ entries differ from a plain
        /// ASCII r.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _ɻ = new EngrishPhoneticNotation() { IPA = "ɻ", LandHplus = "R+", Type = Type.Consonants, Exsample = "rip" };
        internal static readonly EngrishPhoneticNotation _ɾ = new EngrishPhoneticNotation() { IPA = "ɾ", LandHplus = "r6", Type = Type.Consonants, Exsample = "bottom" };
        internal static readonly EngrishPhoneticNotation _l = new EngrishPhoneticNotation() { IPA = "l", LandHplus = "l", Type = Type.Consonants, Exsample = "lip" };
        internal static readonly EngrishPhoneticNotation _p = new EngrishPhoneticNotation() { IPA = "p", LandHplus = "p", Type = Type.Consonants, Exsample = "pit" };
        internal static readonly EngrishPhoneticNotation _t = new EngrishPhoneticNotation() { IPA = "t", LandHplus = "t", Type = Type.Consonants, Exsample = "top" };
        internal static readonly EngrishPhoneticNotation _k = new EngrishPhoneticNotation() { IPA = "k", LandHplus = "k", Type = Type.Consonants, Exsample = "cat" };
        internal static readonly EngrishPhoneticNotation _b = new EngrishPhoneticNotation() { IPA = "b", LandHplus = "b", Type = Type.Consonants, Exsample = "bit" };
        internal static readonly EngrishPhoneticNotation _d = new EngrishPhoneticNotation() { IPA = "d", LandHplus = "d", Type = Type.Consonants, Exsample = "dig" };
        /// <summary>
        /// The IPA string is the IPA-specific g character, not ASCII g, while the LandHplus code is
        /// ASCII g, so comparing IPA text typed with a keyboard g will not find this entry.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _ɡ = new EngrishPhoneticNotation() { IPA = "ɡ", LandHplus = "g", Type = Type.Consonants, Exsample = "got" };
        internal static readonly EngrishPhoneticNotation _ʔ = new EngrishPhoneticNotation() { IPA = "ʔ", LandHplus = "?", Type = Type.Consonants, Exsample = "eat" };
        internal static readonly EngrishPhoneticNotation _f = new EngrishPhoneticNotation() { IPA = "f", LandHplus = "f", Type = Type.Consonants, Exsample = "fat" };
        internal static readonly EngrishPhoneticNotation _θ = new EngrishPhoneticNotation() { IPA = "θ", LandHplus = "T", Type = Type.Consonants, Exsample = "thin" };
        internal static readonly EngrishPhoneticNotation _s = new EngrishPhoneticNotation() { IPA = "s", LandHplus = "s", Type = Type.Consonants, Exsample = "seal" };
        internal static readonly EngrishPhoneticNotation _ʃ = new EngrishPhoneticNotation() { IPA = "ʃ", LandHplus = "S", Type = Type.Consonants, Exsample = "ship" };
        internal static readonly EngrishPhoneticNotation _v = new EngrishPhoneticNotation() { IPA = "v", LandHplus = "v", Type = Type.Consonants, Exsample = "vat" };
        internal static readonly EngrishPhoneticNotation _ð = new EngrishPhoneticNotation() { IPA = "ð", LandHplus = "D", Type = Type.Consonants, Exsample = "then" };
        internal static readonly EngrishPhoneticNotation _z = new EngrishPhoneticNotation() { IPA = "z", LandHplus = "z", Type = Type.Consonants, Exsample = "zeal" };
        internal static readonly EngrishPhoneticNotation _ʒ = new EngrishPhoneticNotation() { IPA = "ʒ", LandHplus = "Z", Type = Type.Consonants, Exsample = "leisure" };
        internal static readonly EngrishPhoneticNotation _h = new EngrishPhoneticNotation() { IPA = "h", LandHplus = "h", Type = Type.Consonants, Exsample = "hat" };
        /// <summary>
        /// Affricates follow the diphthong &amp; pattern. Because t&amp;S and d&amp;Z begin with
        /// the t and d codes, the longer codes must be matched first.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _t͡ʃ = new EngrishPhoneticNotation() { IPA = "t͡ʃ", LandHplus = "t&S", Type = Type.Consonants, Exsample = "catch" };
        internal static readonly EngrishPhoneticNotation _d͡ʒ = new EngrishPhoneticNotation() { IPA = "d͡ʒ", LandHplus = "d&Z", Type = Type.Consonants, Exsample = "journey" };
        internal static readonly EngrishPhoneticNotation _m = new EngrishPhoneticNotation() { IPA = "m", LandHplus = "m", Type = Type.Consonants, Exsample = "man" };
        internal static readonly EngrishPhoneticNotation _n = new EngrishPhoneticNotation() { IPA = "n", LandHplus = "n", Type = Type.Consonants, Exsample = "nut" };
        internal static readonly EngrishPhoneticNotation _ŋ = new EngrishPhoneticNotation() { IPA = "ŋ", LandHplus = "nK", Type = Type.Consonants, Exsample = "ring" };

        /// <summary>
        /// Blank lines split the list into approximants with the flap and lateral, then plosives,
        /// fricatives and affricates, then nasals.
        /// </summary>
        public static readonly EngrishPhoneticNotation[] Consonants =
    {
            _j,
            _w,
            _ɻ,
            _ɾ,
            _l,

            _p,
            _t,
            _k,
            _b,
            _d,
            _ɡ,
            _ʔ,
            _f,
            _θ,
            _s,
            _ʃ,
            _v,
            _ð,
            _z,
            _ʒ,
            _h,
            _t͡ʃ,
            _d͡ʒ,

            _m,
            _n,
            _ŋ,
         };

        /// <summary>
        /// Exsample holds a Japanese description here rather than an English word.
        /// </summary>
        internal static readonly EngrishPhoneticNotation SyllableBreak = new EngrishPhoneticNotation() { IPA = ".", LandHplus = ".", Type = Type.Suprasegmentals, Exsample = "音節境界" };
        /// <summary>
        /// The code ' is also _Comma's code, and '2 begins with it, so a bare ' cannot be traced
        /// back to a single entry from its code alone.
        /// </summary>
        internal static readonly EngrishPhoneticNotation PrimaryStress = new EngrishPhoneticNotation() { IPA = "ˈ", LandHplus = "'", Type = Type.Suprasegmentals, Exsample = "第一強勢(アクセント)" };
        internal static readonly EngrishPhoneticNotation SecondaryStress = new EngrishPhoneticNotation() { IPA = "ˌ", LandHplus = "'2", Type = Type.Suprasegmentals, Exsample = "第二強勢" };
        /// <summary>
        /// Lists the three suprasegmental entries in declaration order.
        /// </summary>
        public static readonly EngrishPhoneticNotation[] Suprasegmentals =
        {
            SyllableBreak,
            PrimaryStress,
            SecondaryStress
         };
        /// <summary>
        /// Nuance marks have an empty IPA field, so only LandHplus tells them apart.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _SentenceAccent = new EngrishPhoneticNotation() { IPA = "", LandHplus = "\"", Type = Type.NuanceAdditional, Exsample = "センテンス アクセント" };
        internal static readonly EngrishPhoneticNotation _Silence = new EngrishPhoneticNotation() { IPA = "", LandHplus = "#", Type = Type.NuanceAdditional, Exsample = "ポーズ" };
        internal static readonly EngrishPhoneticNotation _WordDelimitor = new EngrishPhoneticNotation() { IPA = "", LandHplus = "_", Type = Type.NuanceAdditional, Exsample = "単語区切り" };
        /// <summary>
        /// The code . repeats SyllableBreak's code, so mapping it back needs the array or the
        /// context it came from.
        /// </summary>
        internal static readonly EngrishPhoneticNotation _EndOfDeclarative = new EngrishPhoneticNotation() { IPA = "", LandHplus = ".", Type = Type.NuanceAdditional, Exsample = "文末" };
        internal static readonly EngrishPhoneticNotation _Comma = new EngrishPhoneticNotation() { IPA = "", LandHplus = "'", Type = Type.NuanceAdditional, Exsample = "コンマ" };
        internal static readonly EngrishPhoneticNotation _EndOfExclamation = new EngrishPhoneticNotation() { IPA = "", LandHplus = "!", Type = Type.NuanceAdditional, Exsample = "文末(感嘆)" };
        internal static readonly EngrishPhoneticNotation _EndOfQuestion = new EngrishPhoneticNotation() { IPA = "", LandHplus = "?", Type = Type.NuanceAdditional, Exsample = "文末(疑問)" };
        internal static readonly EngrishPhoneticNotation _Semicolon = new EngrishPhoneticNotation() { IPA = "", LandHplus = ";", Type = Type.NuanceAdditional, Exsample = "セミコロン" };
        internal static readonly EngrishPhoneticNotation _Colon = new EngrishPhoneticNotation() { IPA = "", LandHplus = ":", Type = Type.NuanceAdditional, Exsample = "コロン" };

        /// <summary>
        /// The nine nuance entries, in declaration order.
        /// </summary>
        public static readonly EngrishPhoneticNotation[] NuanceAdditional =
        {
            _SentenceAccent,
            _Silence,
            _WordDelimitor,
            _EndOfDeclarative,
            _Comma,
            _EndOfExclamation,
            _EndOfQuestion,
            _Semicolon,
            _Colon
         };

    }
}
