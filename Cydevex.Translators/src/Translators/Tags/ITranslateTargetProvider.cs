/*
 * Publishes translation targets as a reactive list and looks up a target or its target language
 * from a string.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Languages;

namespace Cydevex.Translators.Tags;

public interface ITranslateTargetProvider
{
    IReadOnlyReactiveProperty<IReadOnlyList<ITranslateTarget>> TranslateTargets { get; }

    ITranslateTarget GetTranslateTarget(string value);

    LanguageTag GetTranslateToLanguage(string value);
}
