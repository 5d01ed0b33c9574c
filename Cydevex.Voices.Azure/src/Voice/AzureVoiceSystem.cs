/*
 * Works out whether Azure speech synthesis can be used and which voices it offers, and runs the
 * check again whenever the function lock's enabled flag, the configured selected profile, the
 * profile collection or the selected profile changes. Every change goes to OnNext, which runs
 * CheckAsync: it lists voices from the selected profile, then synthesizes a short test phrase with
 * the first voice. The outcome is written to the public reactive properties, and the voice list is
 * also copied to AzureVoiceProvider. A shared version counter drops the results of checks that a
 * later check has replaced. All subscriptions live in _d and are released on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Cydevex.Extensions.Collections.Comparison;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using ZLogger;

namespace Cydevex.Voices.Azure.Voice;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed class AzureVoiceSystem : IDisposable
{
    private readonly AzureVoiceOptionOwner _setting;
    private readonly IOptionsMonitor<AzureVoiceConfiguration> _configuration;
    private readonly HttpClient _httpClient;
    private readonly AzureVoiceProvider _azureVoiceProvider;

    /// <summary>
    /// 現在のプロパティ
    /// </summary>
    private AzureVoiceCloudProfiles Profiles { get; }

    /// <summary>
    /// 初期化パック
    /// </summary>
    private ReadOnlyReactivePropertySlim<InitPack> Init { get; }

    /// <summary>
    /// 利用可能な音声一覧
    /// </summary>
    public ReactivePropertySlim<IReadOnlyList<AzureVoice>> AzureVoices { get; }
    
    /// <summary>
    /// Azure音声配信が利用可能なのかを示します。
    /// </summary>
    public ReactivePropertySlim<bool> VoicesAvailable { get; }

    /// <summary>
    /// 音声合成が利用可能なのかを示します。
    /// </summary>
    public ReactivePropertySlim<bool> Available { get; }

    /// <summary>
    /// 現在の状態
    /// </summary>
    public ReactivePropertySlim<string> Status { get; }

    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureVoiceSystem));
    [IgnoreDataMember] private readonly ILogger<AzureVoiceSystem> _logger = LogManager.CreateLogger<AzureVoiceSystem>();
    [IgnoreDataMember] private readonly CompositeDisposable _d = new();
    [IgnoreDataMember] private bool disposedValue;
    /// <summary>
    /// Raised by each OnNext; a finished check applies its result only if the counter still holds
    /// the value that check took.
    /// </summary>
    [IgnoreDataMember] private int _checkVersion;

    public AzureVoiceSystem(IAzureFunctionLock functionLock, AzureVoiceOptionOwner setting, IOptionsMonitor<AzureVoiceConfiguration> configuration, AzureVoiceCloudProfiles profiles, HttpClient httpClient, AzureVoiceProvider azureVoiceProvider)
    {
        _setting = setting;
        _configuration = configuration;
        _httpClient = httpClient;
        _azureVoiceProvider = azureVoiceProvider;
        Profiles = profiles;

        // Configuration changes pass only when SelectedProfile differs (invariant-culture
        // comparison), so edits to other settings do not start a new check; two nulls count as
        // equal, and one null as different.
        var configurationChanged = configuration.ObserveCurrentAndChange().DistinctUntilChanged(x => x, new DelegateEqualityComparer<AzureVoiceConfiguration>((arg1, arg2) => arg1 == null && arg2 == null
                                                                                                                                                   ? true
                                                                                                                                                   : arg1 == null || arg2 == null ? false : string.Equals(arg1.SelectedProfile, arg2.SelectedProfile, StringComparison.InvariantCulture),
            GetAzureOptionHashCode));

        // The collection-change stream starts with Unit.Default so CombineLatest can emit before
        // the profile collection ever changes; the initial value is built from the current lock
        // state and configuration.
        Init = functionLock.Enabled
            .CombineLatest(configurationChanged, profiles.Profiles.CollectionChangedAsObservable().Select(_ => Unit.Default).StartWith(Unit.Default), (b, option, _) => new InitPack(b, option, profiles))
            .ToReadOnlyReactivePropertySlim(new InitPack(functionLock.Enabled.Value, configuration.CurrentValue, profiles))
            .AddTo(_d);

        AzureVoices = new ReactivePropertySlim<IReadOnlyList<AzureVoice>>(Array.Empty<AzureVoice>()).AddTo(_d);
        VoicesAvailable = new ReactivePropertySlim<bool>(false).AddTo(_d);
        Available = new ReactivePropertySlim<bool>(false).AddTo(_d);
        Status = new ReactivePropertySlim<string>("翻訳が利用可能かの検証は行われていません。").AddTo(_d);

        // Each combined emission of init state and selected profile starts a new check.
        ObservableEx.CombineLatest(Init, profiles.SelectedProfile)
            .Subscribe(tuple => OnNext(tuple.Item1, tuple.Item2))
            .AddTo(_d);

        // Hashes only SelectedProfile, matching the equality rule above.
        static int GetAzureOptionHashCode(AzureVoiceConfiguration arg) => HashCode.Combine(arg.SelectedProfile);

        // Mirrors every new voice list into the provider so that its consumers see the same
        // voices.
        AzureVoices.Subscribe(voices => _azureVoiceProvider.AzureVoices.Value = voices).AddTo(_d);
    }

    /// <summary>
    /// 検査
    /// </summary>
    public void Test()
    {
        // Re-runs the full check with the current init state and selected profile.
        OnNext(Init.Value, Profiles.SelectedProfile.Value);
    }
    
    public void UpdateVoices()
    {
        // Same path as Test: voices are only refreshed by the full check.
        OnNext(Init.Value, Profiles.SelectedProfile.Value);
    }

    /// <summary>
    /// Returns null when no voice matches.
    /// </summary>
    public AzureVoice GetVoice(string voiceName) => AzureVoices.Value.FirstOrDefault(x => x.Is(voiceName));

    public AzureVoice GetVoice(Extensions.Languages.LanguageTag languageTag)
    {
        //  言語設定
        var same = AzureVoices.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language));
        // A match on both language and script wins over a match on language alone.
        if (same != null) return same;
        
        var hit = AzureVoices.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));
        // Null when neither match is found.
        return hit;
    }

    /// <summary>
    /// 最初の音声を返します。
    /// </summary>
    public AzureVoice GetVoice() => AzureVoices.Value.FirstOrDefault()!;

    /// <summary>
    /// Fire-and-forget. Example: check A takes version 1 and check B takes version 2; if A finishes
    /// last, it sees 2 ≠ 1 and throws its result away, so B's result stays.
    /// </summary>
    private async void OnNext(InitPack init, IAzureVoiceCloudProfile? profile)
    {
        var version = Interlocked.Increment(ref _checkVersion);
        var check = await CheckAsync(init, profile);
        if (version != Volatile.Read(ref _checkVersion)) return;
        
        AzureVoices.Value = check.Voices;
        // True once listing succeeded, even if the synthesis test then failed.
        VoicesAvailable.Value = check.Voices.Any();
        Available.Value = check.Ok;
        Status.Value = check.Status;
    }

    //  プロバイダーを検査
    private async Task<CheckResult> CheckAsync(InitPack pack, IAzureVoiceCloudProfile? profile)
    {
        // Each early return clears the voice list, which in turn clears the provider's list.
        if (pack.Enabled is false) return new CheckResult(false, Array.Empty<AzureVoice>(), "この製品グレードではサポートされていません。");
        if (profile is null) return new CheckResult(false, Array.Empty<AzureVoice>(), "接続設定が選択されていません。");

        var voices = Array.Empty<AzureVoice>() as IReadOnlyList<AzureVoice>;
        try
        {
            //  音声一覧の取得の有効性を検査
            var listing = await profile.ListVoicesAsync(_httpClient, CancellationToken.None);
            // A successful listing that has no voices still counts as a failure; this also ensures
            // voices[0] below exists.
            if(listing.Succeed && listing.Voices.Any()) voices = listing.Voices;
            else return new CheckResult(false, voices, "音声一覧を取得することができませんでした。\r\n" + listing.Message);
        }
        catch (Exception e)
        {
            // OnError() yields null when error logging is off, so nothing is logged in that case.
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            return new CheckResult(false, voices, "音声一覧を取得することができませんでした。\r\n" + e.Message);
        }

        //  音声パックの取得の有効性の検査
        try
        {
            //  テストなので１個取る
            var voice = voices[0];
            // Builds SSML for a short phrase with the first voice and default voice options.
            var xml = Synthesize.SsmlBuilder.GetSsml("hey", voice.AzureVoiceValue, new AzureVoiceOption());
            
            // The test synthesis uses the configured options from the init pack.
            var synthesize = await profile.SynthesizeAsync(_httpClient, xml, pack.Option, CancellationToken.None);
            // Ok is true only when synthesis succeeds; the status then includes the voice count.
            return synthesize.Succeed ? new CheckResult(true, voices, $"音声合成が利用可能なことを確認しました。\r\n{voices.Count}音声が使用可能です。") : new CheckResult(false, voices, "音声合成が利用可能なことを確認できませんでした。\r\n詳細\r\n" + synthesize.Message);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            return new CheckResult(false, voices, "音声合成が利用可能なことを確認できませんでした。\r\n詳細\r\n" + e.Message);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Repeated Dispose calls do nothing.
        if (disposedValue) return;
        // The finalizer passes false, so _d is not touched from the finalizer thread.
        if (disposing)
        {
            _d.Dispose();
        }
        disposedValue = true;
    }

    ~AzureVoiceSystem()
    {
        Dispose(false);
    }

    /// <summary>
    /// Record value equality compares the enabled flag, the configuration and the profiles
    /// reference.
    /// </summary>
    private record InitPack(bool Enabled, AzureVoiceConfiguration Option, AzureVoiceCloudProfiles Profiles);
    private record CheckResult(bool Ok, IReadOnlyList<AzureVoice> Voices, string Status);
}
