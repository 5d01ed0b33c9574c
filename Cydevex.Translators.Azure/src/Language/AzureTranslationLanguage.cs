/*
 * Keeps the Azure translator's supported-language lists in step with the function lock and the
 * selected cloud profile. Each time either of those changes, or Refresh is called,
 * OnProfileChanged fetches the profile's languages asynchronously and stores them in Languages.
 * RawLanguages turns a null list into an empty one, and two derived properties build sorted source
 * and target lists from it that are empty while the lock is disabled. A version counter makes sure
 * that a fetch which finishes late cannot overwrite the result of a newer one.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Options;
using Cydevex.Translators.Azure.Attributes;
using Cydevex.Translators.Azure.Profiles;
using Cydevex.Translators.Azure.Settings;
using Cydevex.SourceGenerators.Disposable;
using ObservableEx = System.Reactive.Linq.ObservableEx;

namespace Cydevex.Translators.Azure.Language;

[Disposable("_d")]
public sealed partial class AzureTranslationLanguage : ITranslationLanguage
{
    private readonly IAzureTranslationFunctionLock _functionLock;
    private readonly IOptionsOwner<AzureTranslatorSetting> _settingManager;
    /// <summary>
    /// Raised by every OnProfileChanged call; a fetch writes its result only if the counter still
    /// holds the value that fetch took.
    /// </summary>
    private int _languagesVersion;

    public AzureTranslationLanguage(
        IAzureTranslationFunctionLock functionLock,
        AzureTranslatorCloudProfiles profiles,
        IOptionsOwner<AzureTranslatorSetting> settingManager)
    {
        _functionLock = functionLock;
        _settingManager = settingManager;
        Profiles = profiles;
        Languages = new ReactivePropertySlim<IReadOnlyList<LanguageTag>>(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
        // Languages can be null after a failed fetch, so this maps null to an empty array and
        // consumers never see null.
        RawLanguages = Languages.Select(x => x ?? Array.Empty<LanguageTag>()).ToReadOnlyReactivePropertySlim(Languages.Value ?? Array.Empty<LanguageTag>(), mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
        // Recomputed whenever the enabled flag or the raw list changes; the initial value is
        // computed synchronously so the property has a value before any emission.
        TranslateFromLanguages = functionLock.Enabled.CombineLatest(RawLanguages, ConvertToFromLanguages).ToReadOnlyReactivePropertySlim(ConvertToFromLanguages(functionLock.Enabled.Value, RawLanguages.Value), mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
        TranslateToLanguages = functionLock.Enabled.CombineLatest(RawLanguages, ConvertToToLanguages).ToReadOnlyReactivePropertySlim(ConvertToToLanguages(functionLock.Enabled.Value, RawLanguages.Value), mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);

        // CombineLatest emits only after both sources have produced a value, and after that on
        // every change of either one.
        functionLock.Enabled
            .CombineLatest(Profiles.SelectedProfile)
            .Subscribe(tuple => OnProfileChanged(tuple.Item1, tuple.Item2))
            .AddTo(_d);
    }

    public AzureTranslatorCloudProfiles Profiles { get; }
    public ReactivePropertySlim<IReadOnlyList<LanguageTag>> Languages { get; }
    public ReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>> RawLanguages { get; }
    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> TranslateFromLanguages { get; set; }
    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> TranslateToLanguages { get; set; }

    public void Refresh()
    {
        // Goes through the same path as a lock or profile change, so it also invalidates any fetch
        // still in flight.
        OnProfileChanged(_functionLock.Enabled.Value, Profiles.SelectedProfile.Value);
    }

    /// <summary>
    /// Returns null when disabled or when nothing matches; otherwise returns the first match from
    /// the priority-sorted target list.
    /// </summary>
    public LanguageTag? GetTranslateLanguageTo(string? language)
    {
        if (!_functionLock.Enabled.Value)
        {
            return null;
        }

        if (TranslateToLanguages.Value.FirstOrDefault(x => x.Equals(language)) is { } value)
        {
            return value;
        }

        // なければLanguageScriptの一致
        if (TranslateToLanguages.Value.FirstOrDefault(x => x.LanguageScriptEquals(language)) is { } value2)
        {
            return value2;
        }

        // それでもなければLanguageの一致
        return TranslateToLanguages.Value.FirstOrDefault(x => x.LanguageEquals(language));
    }

    public LanguageTag? FixToSupportedLanguage(LanguageTag language)
    {
        if (!_functionLock.Enabled.Value)
        {
            return null;
        }

        // Unlike GetTranslateLanguageTo, this matches against the unsorted raw list, so the
        // service's own order applies.
        return RawLanguages.Value.Match(language);
    }

    private async void OnProfileChanged(bool enabled, IAzureTranslatorCloudProfile? profile)
    {
        // The increment happens before the early return, so disabling or clearing the profile also
        // makes any pending fetch drop its result. For example, call A takes version 1 and call B
        // takes 2; when A finishes, 1 != 2 and A's list is discarded.
        var version = Interlocked.Increment(ref _languagesVersion);
        if (!enabled || profile == null)
        {
            return;
        }

        // Awaiting the observable yields its last value; a failed result becomes null, which
        // RawLanguages then turns into an empty list.
        var languages = await profile.LanguageAsync(CancellationToken.None)
            .AsTask()
            .ToObservable()
            .Select(x => x.Succeed ? x.Translated : null);
        if (version != Volatile.Read(ref _languagesVersion)) return;
        Languages.Value = languages;
    }

    private IReadOnlyList<LanguageTag> ConvertToFromLanguages(bool enabled, IReadOnlyList<LanguageTag> languages)
    {
        // 翻訳元言語は自動識別または登録されている言語のどちらか
        return enabled
            ? languages.OrderBy(x => x, LanguagePriority.Default).StartWith(KnownLanguageTags.Auto).ToReadOnlyList()
            : Array.Empty<LanguageTag>();
    }

    private IReadOnlyList<LanguageTag> ConvertToToLanguages(bool enabled, IReadOnlyList<LanguageTag> languages)
    {
        // 翻訳先言語はAuto以外
        return enabled
            ? languages.OrderBy(x => x, LanguagePriority.Default).ToReadOnlyList()
            : Array.Empty<LanguageTag>();
    }

    private IReadOnlyList<LanguageTag> ConvertToLanguages(Languages? languages)
    {
        return languages == null ? Array.Empty<LanguageTag>() : languages.ToLanguageTags().ToReadOnlyList();
    }
}
