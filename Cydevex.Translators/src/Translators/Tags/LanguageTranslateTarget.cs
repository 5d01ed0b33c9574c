/*
 * Wraps a language tag as a translation target, taking its display string and value into read-only
 * properties when constructed.
 */
namespace Cydevex.Translators.Tags
{
    public sealed class LanguageTranslateTarget : ITranslateTarget
    {
        public LanguageTranslateTarget(Extensions.Languages.LanguageTag language)
        {
            DisplayValue = language.DisplayString;
            IdValue = language.Value;
            TranslateToLanguage = language;
        }

        public string DisplayValue { get; }

        public string IdValue { get; }

        /// <summary>
        /// Keeps the whole tag alongside the two strings taken from it.
        /// </summary>
        public Extensions.Languages.LanguageTag TranslateToLanguage { get; }
    }
}
