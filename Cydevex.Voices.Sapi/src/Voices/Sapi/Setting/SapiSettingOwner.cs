/*
 * Keeps the current SapiSetting through the OptionsOwner base, which is given the JSON setting
 * registry. The owner also follows the voice list in SapiVoiceRegistry. Each time that list is
 * published, a Voice id that matches no listed voice is replaced with one the list does have.
 * Reset and ResetAsync do the same work: they rebuild the setting from the record defaults and
 * pick the first known voice. Subscriptions are gathered in _d, so they are released together.
 */
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.Sapi.Voice;
using ZLogger;

namespace Cydevex.Voices.Sapi.Setting;

/// <summary>
///  設定値を保持するクラス。
/// </summary>
[RecordObservableMember(typeof(SapiSetting), "CurrentValue", "Internal", false)]
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class SapiSettingOwner : OptionsOwner<SapiSetting>
{
    /// <summary>
    ///  静的ロガーを取得する。
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(SapiSettingOwner));

    /// <summary>
    ///  ロガーを取得する。
    /// </summary>
    [IgnoreDataMember]
    private readonly ILogger<SapiSettingOwner> _logger = LogManager.CreateLogger<SapiSettingOwner>();

    /// <summary>
    ///  破棄が必要なオブジェクトの集合を取得する。
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    /// <summary>
    ///  <see cref="SapiSettingOwner"/>の新しいインスタンスを生成する。
    /// </summary>
    /// <param name="settingRegistry">設定レジストリ。</param>
    /// <param name="sapiVoiceRegistry">音声レジストリ。</param>
    public SapiSettingOwner(JsonSettingRegistry settingRegistry, SapiVoiceRegistry sapiVoiceRegistry)
        : base(settingRegistry)
    {
        SapiVoiceRegistry = sapiVoiceRegistry;
        // The subscription is added to _d, so it lives until _d is disposed.
        sapiVoiceRegistry.SapiVoices
            .Subscribe(OnVoiceRefreshed)
            .AddTo(_d);
    }

    /// <summary>
    ///  音声レジストリを取得する。
    /// </summary>
    public SapiVoiceRegistry SapiVoiceRegistry { get; }

    /// <summary>
    ///  音声の一覧が更新された際の処理を行う。
    /// </summary>
    /// <param name="voices">音声の一覧。</param>
    private void OnVoiceRefreshed(IReadOnlyList<SapiVoice> voices)
    {
        // NOTE: 同じIDのものがない場合は適当に初期化する。
        if (voices.Any() && voices.FirstOrDefault(x => x.Is(Voice)) == null)
        {
            // A new voice is picked only when the list is non-empty and nothing matches; an empty
            // list leaves Voice unchanged. The voice whose language ranks first under
            // ForeignLanguages wins. If that gives no id, the first voice is used, and otherwise
            // an empty string.
            Voice = (voices
                    .MinBy(x => x.Language, LanguagePriority.ForeignLanguages)
                    ?.Id)
                ?? voices.FirstOrDefault()?.Id
                ?? "";
        }
    }

    /// <inheritdoc />
    public override void Reset()
    {
        var oldValue = CurrentValue;

        // Every other member takes its record default: Volume 75, Speed 10, Fast 1.0, and both
        // flags false.
        CurrentValue = new SapiSetting
        {
            Voice = SapiVoiceRegistry.SapiVoices.Value.FirstOrDefault()?.Id ?? "",
        };

        // The before and after values are logged only when OnTrace returns a non-null logger.
        _logger.OnTrace()?.ZLogTrace($"Reset Option", new { Before = oldValue, Current = CurrentValue });
    }

    /// <inheritdoc />
    public override Task ResetAsync(CancellationToken cancellationToken)
    {
        var oldValue = CurrentValue;

        CurrentValue = new SapiSetting
        {
            Voice = SapiVoiceRegistry.SapiVoices.Value.FirstOrDefault()?.Id ?? "",
        };

        _logger.OnTrace()?.ZLogTrace($"Reset Option", new { Before = oldValue, Current = CurrentValue });
        // No work is awaited, so the returned task has already completed.
        return Task.CompletedTask;
    }
}
