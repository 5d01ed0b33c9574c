/*
 * Publishes the registry's voices as a reactive list of translation targets sorted by language
 * priority, and resolves a caller's string to a target or to a target language. The list is seeded
 * from the registry's current voices and rebuilt whenever the registry's Voices property emits,
 * and lookups always read its latest value. Disposing the provider releases that subscription
 * through the shared disposable container.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators;
using Cydevex.Translators.Tags;
using Cydevex.Voices;
using ZLogger;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class TranslateTargetProvider : ITranslateTargetProvider
{
    private readonly CompositeVoiceRegistry _voiceRegistry;
    private readonly ITranslationLanguage _translationLanguage;

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly ILogger<TranslateTargetProvider> _logger = LogManager.CreateLogger<TranslateTargetProvider>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public TranslateTargetProvider(CompositeVoiceRegistry voiceRegistry, ITranslationLanguage translationLanguage)
    {
        _voiceRegistry = voiceRegistry;
        _translationLanguage = translationLanguage;
        // The initial value built from Voices.Value means TranslateTargets holds a list before any
        // emission, and adding the subscription to _d lets Dispose stop the rebuilding.
        TranslateTargets = voiceRegistry.Voices.Select(ToTranslateTarget).ToReadOnlyReactivePropertySlim(ToTranslateTarget(voiceRegistry.Voices.Value)).AddTo(_d);
    }

    public IReadOnlyReactiveProperty<IReadOnlyList<ITranslateTarget>> TranslateTargets { get; }

    public ITranslateTarget? GetTranslateTarget(string? value)
    {
        var targets = TranslateTargets.Value;
        if (targets is not null)
        {
            // Matches either the id text or the display name exactly; when several targets match,
            // the first in priority order wins, and a value with no match gives null.
            var result = targets.FirstOrDefault(x => x.IdValue == value || x.DisplayValue == value);
            _logger.OnTrace()?.ZLogTrace($"翻訳対象取得", new { result, value });
            return result;
        }

        _logger.OnTrace()?.ZLogTrace($"翻訳対象が見つかりませんでした。", new { value });

        return null;
    }

    /// <summary>
    /// Resolution runs in order: a matching target's voice language, adjusted by
    /// FixToSupportedLanguage; otherwise the raw value handed to GetTranslateLanguageTo; otherwise
    /// null. For example, a value equal to some voice's display name yields that voice's language
    /// after adjustment.
    /// </summary>
    public LanguageTag? GetTranslateToLanguage(string? value)
    {
        var target = GetTranslateTarget(value);
        if (target is not null)
        {
            var translateToLanguage = target.TranslateToLanguage;
            var supportedTranslateToLanguage = _translationLanguage.FixToSupportedLanguage(translateToLanguage);
            _logger.OnTrace()?.ZLogTrace($"翻訳言語取得", new { target, supportedTranslateToLanguage, value });
            return supportedTranslateToLanguage;
        }

        var language = _translationLanguage.GetTranslateLanguageTo(value);
        if (language is not null)
        {
            _logger.OnTrace()?.ZLogTrace($"翻訳言語取得", new { language, value });
            return language;
        }

        _logger.OnTrace()?.ZLogTrace($"翻訳言語が見つかりませんでした。", new { value });

        return null;
    }

    /// <summary>
    /// Sorting before wrapping makes GetTranslateTarget's first match follow the
    /// LanguagePriority.Default order.
    /// </summary>
    private IReadOnlyList<ITranslateTarget> ToTranslateTarget(IReadOnlyList<IVoice> voices)
    {
        return voices.OrderBy(x => x.Language, LanguagePriority.Default)
            .Select(ITranslateTarget (voice) => new TranslateTarget(voice))
            .ToReadOnlyList();
    }

    #region IDisposable

    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(true);
        // Keeps the finalizer from running once the resources have been released explicitly.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposedValue turns repeated calls into no-ops, and _d is disposed only on the explicit path
    /// because the finalizer passes false.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposedValue)
        {
            return;
        }

        if (disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~TranslateTargetProvider()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }

    #endregion
}
