using Reactive.Bindings;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Translators;

// The same two interfaces stand in Tags/ITranslateTarget(Provider).cs, which are the ones built.
#if TRANSLATE_TARGET_COPY
public interface ITranslateTargetProvider
{
    /// <summary>
    /// Observable, so consumers see the target list change without polling.
    /// </summary>
    IReadOnlyReactiveProperty<IReadOnlyList<ITranslateTarget>> TranslateTargets { get; }
    
    /// <summary>
    /// Resolves a stored value, such as a saved IdValue, back to a target.
    /// </summary>
    ITranslateTarget GetTranslateTarget(string value);

    LanguageTag GetTranslateToLanguage(string value);
}

public interface ITranslateTarget
{
    string DisplayValue { get; }
    string IdValue { get; }

    LanguageTag TranslateToLanguage { get; }
}
#endif

public interface ITranslationFunctionLock : IAvailability
{
    /// <summary>
    /// Reactive, so translation can be stopped or resumed while running.
    /// </summary>
    IReadOnlyReactiveProperty<bool> Enabled { get; }
}
