/*
 * Tracks whether speech synthesis through the selected cloud profile works and which voices it
 * offers, and publishes both as reactive properties. The constructor merges the feature lock,
 * configuration changes and profile-list changes into one value, then pairs it with the selected
 * profile. Each emission, and each call to Test or UpdateVoices, runs a check that lists the
 * voices and then synthesizes a short sample with the first one. The result replaces the public
 * properties, and the voice list is also copied into the shared provider. The GetVoice overloads
 * search only the last published list.
 */
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.Comparison;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using Cydevex.Voices.Azure.Voice;
using ZLogger;

namespace Cydevex.Voices.Azure;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceSystem : IDisposable
{
    #region Logの作成

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("AzureVoiceSystem");

    [IgnoreDataMember]
    private readonly ILogger<AzureVoiceSystem> _logger = LogManager.CreateLogger<AzureVoiceSystem>();

    #endregion

    #region Private Fields

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];
    private readonly HttpClient _httpClient;
    private readonly AzureVoiceProvider _azureVoiceProvider;
    /// <summary>
    /// Incremented by each OnNext call; a finished check writes its result only if no later call
    /// has incremented it since.
    /// </summary>
    private int _checkVersion;

    #endregion

    #region Internal Properties

    /// <summary>
    /// Kept so Test and UpdateVoices can read the currently selected profile outside the
    /// subscription.
    /// </summary>
    private AzureVoiceCloudProfiles Profiles { get; }

    #endregion

    #region Public Properties

    public ReactivePropertySlim<IReadOnlyList<AzureVoice>> AzureVoices { get; }

    public ReactivePropertySlim<bool> VoicesAvailable { get; }
    public ReactivePropertySlim<bool> Available { get; }
    public ReactivePropertySlim<string> Status { get; }

    /// <summary>
    /// Holds the latest lock state, configuration and profiles together for Test and UpdateVoices
    /// to reuse.
    /// </summary>
    private ReadOnlyReactivePropertySlim<InitPack> Init { get; }
    #endregion

    public AzureVoiceSystem(
        IAzureFunctionLock functionLock,
        IOptionsMonitor<AzureVoiceConfiguration> configuration,
        AzureVoiceCloudProfiles profiles,
        HttpClient httpClient,
        AzureVoiceProvider azureVoiceProvider)
    {
        _httpClient = httpClient;
        _azureVoiceProvider = azureVoiceProvider;

        Profiles = profiles;

        // Configurations are compared only by SelectedProfile, so a change to any other setting
        // does not start a new check. For example, two configurations that both select "A" count
        // as equal, and the second is dropped.
        var configurationProvider = configuration.ObserveCurrentAndChange().DistinctUntilChanged(x => x, new DelegateEqualityComparer<AzureVoiceConfiguration>(EqualsAzureOption, GetAzureOptionHashCode));
        // Starts with one value, because CombineLatest emits only after all three sources have
        // produced one: a list read at start may never change, and a later lock change must still
        // reach Init. The seed keeps Init.Value usable before the first emission.
        var profilesChanged = profiles.Profiles.CollectionChangedAsObservable().Select(_ => Unit.Default).StartWith(Unit.Default);
        Init = functionLock.Available.CombineLatest(configurationProvider, profilesChanged, (b, option, _) => new InitPack(b, option, profiles)).ToReadOnlyReactivePropertySlim(new InitPack(functionLock.Available.Value, configuration.CurrentValue, profiles)).AddTo(_d);

        AzureVoices = new ReactivePropertySlim<IReadOnlyList<AzureVoice>>([]).AddTo(_d);
        VoicesAvailable = new ReactivePropertySlim<bool>().AddTo(_d);
        Available = new ReactivePropertySlim<bool>().AddTo(_d);
        // Until the first check finishes, Status keeps this initial text and AzureVoices stays
        // empty.
        Status = new ReactivePropertySlim<string>("音声合成が利用可能かの検証は行われていません。").AddTo(_d);

        // Emits once both sources have a value, then again whenever either changes; each emission
        // starts a new check through OnNext.
        Init.CombineLatest(profiles.SelectedProfile).Subscribe(tuple =>
        {
            OnNext(tuple.Item1, tuple.Item2);
        }).AddTo(_d);

        AzureVoices.Subscribe(voices =>
        {
            // Mirrors every new list into the provider, the empty initial list included, so its
            // consumers see the same voices.
            _azureVoiceProvider.AzureVoices.Value = voices;
        }).AddTo(_d);

        return;

        // Hashes only SelectedProfile, matching EqualsAzureOption, so configurations that compare
        // equal also get equal hashes.
        static int GetAzureOptionHashCode(AzureVoiceConfiguration arg) => HashCode.Combine(arg.SelectedProfile);
    }

    #region Equality members

    private sealed record InitPack(bool Enabled, AzureVoiceConfiguration Option, AzureVoiceCloudProfiles Profiles);

    /// <summary>
    /// Two nulls are equal and a single null is unequal; otherwise the profile names are compared
    /// with culture-invariant string comparison.
    /// </summary>
    internal static bool EqualsAzureOption(AzureVoiceConfiguration? arg1, AzureVoiceConfiguration? arg2)
    {
        if (arg1 is null && arg2 is null)
        {
            return true;
        }

        if (arg1 is null)
        {
            return false;
        }

        if (arg2 is null)
        {
            return false;
        }

        return string.Equals(arg1.SelectedProfile, arg2.SelectedProfile, StringComparison.InvariantCulture);
    }

    #endregion

    /// <summary>
    /// Reruns the full check with the current values without waiting; the result arrives later
    /// through the properties.
    /// </summary>
    public void Test()
    {
        OnNext(Init.Value, Profiles.SelectedProfile.Value);
    }

    public void UpdateVoices()
    {
        OnNext(Init.Value, Profiles.SelectedProfile.Value);
    }

    public AzureVoice? GetVoice(string voiceName)
    {
        return AzureVoices.Value.FirstOrDefault(x => x.Is(voiceName));
    }

    /// <summary>
    /// Prefers a voice whose language and script both match. Only if there is none does it fall
    /// back to a language-only match, returning the first match in list order, or null.
    /// </summary>
    public AzureVoice? GetVoice(LanguageTag languageTag)
    {
        var azureVoice = AzureVoices.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language));

        if (azureVoice is not null)
        {
            return azureVoice;
        }

        return AzureVoices.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
    }

    public AzureVoice? GetVoice()
    {
        return AzureVoices.Value.FirstOrDefault();
    }

    #region Private Methods

    /// <summary>
    /// Each trigger starts its own check, and the four properties take the result of the check
    /// started last; an older check that finishes later is ignored.
    /// </summary>
    private async void OnNext(InitPack init, IAzureVoiceCloudProfile? profile)
    {
        // Incremented before the await, so a check started later holds a larger version.
        var version = Interlocked.Increment(ref _checkVersion);
        var b = await CheckAsync(init, profile);
        // For example, with checks 1 and 2 running, if check 1 finishes after check 2, then 1 is
        // not 2 and its result is discarded.
        if (version != Volatile.Read(ref _checkVersion)) return;

        AzureVoices.Value = b.Voices;
        VoicesAvailable.Value = b.Voices.Any();
        Available.Value = b.Ok;
        Status.Value = b.Status;
    }

    private async Task<CheckResult> CheckAsync(InitPack pack, IAzureVoiceCloudProfile? profile)
    {
        // A disabled lock is reported before a missing profile; both cases return without any
        // network call.
        if (!pack.Enabled)
        {
            return new CheckResult(false, [], "この製品グレードではサポートされていません。");
        }

        if (profile is null)
        {
            return new CheckResult(false, [], "接続設定が選択されていません。");
        }

        IReadOnlyList<AzureVoice> voices = Array.Empty<AzureVoice>();

        try
        {
            var listVoicesResult = await profile.ListVoicesAsync(_httpClient, CancellationToken.None);

            // An empty list is treated as a failure even when the call succeeds, which ensures
            // that voices[0] below exists.
            if (listVoicesResult.Succeed is false || listVoicesResult.Voices.Any() is false)
            {
                return new CheckResult(false, voices, $"音声一覧を取得することができませんでした。\r\n{listVoicesResult.Message}");
            }

            voices = listVoicesResult.Voices;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");

            // voices is still empty here, because it is assigned only after a successful listing.
            return new CheckResult(false, voices, $"音声一覧を取得することができませんでした。\r\n{e.Message}");
        }

        try
        {
            var azureVoice = voices[0];

            // Synthesizes a short fixed text with the first listed voice and default options, to
            // test whether the endpoint accepts synthesis requests.
            var ssml = SsmlBuilder.GetSsml("hey", azureVoice.AzureVoiceValue, new AzureVoiceOption());

            var synthesizeResult = await profile.SynthesizeAsync(_httpClient, ssml, pack.Option, CancellationToken.None);

            // The success message includes the voice count. On failure the voice list is still
            // returned, so the voices stay published while Available is false.
            return synthesizeResult.Succeed ? new CheckResult(true, voices, $"音声合成が利用可能なことを確認しました。\r\n{voices.Count}音声が使用可能です。") : new CheckResult(false, voices, $"音声合成が利用可能なことを確認できませんでした。\r\n詳細\r\n{synthesizeResult.Message}");
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");

            return new CheckResult(false, voices, $"音声合成が利用可能なことを確認できませんでした。\r\n詳細\r\n{e.Message}");
        }
    }

    /// <summary>
    /// Ok feeds Available, Voices feeds AzureVoices and VoicesAvailable, and Status feeds Status.
    /// </summary>
    private sealed record CheckResult(bool Ok, IReadOnlyList<AzureVoice> Voices, string Status);
    #endregion
}
