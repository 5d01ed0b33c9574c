/*
 * Keeps the HitVoice setting Kind in step with the language voice provider. A language change
 * writes that language's mapped voice into the setting. A reset falls back to the first registered
 * voice, or to a new HitVoiceSetting's default Kind. One shared BusyNotifier makes each handler
 * return at once while another handler's scope is open, so a write made by one cannot re-enter
 * this class. All subscriptions end when _d is disposed.
 */
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.PInvoke;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.Setting;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
///     設定を同期する
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class SettingSync : IDisposable
{
    /// <summary>
    /// IsBusy is true while any ProcessStart scope is open. Disposing the scope at the end of each
    /// using block clears it again.
    /// </summary>
    private BusyNotifier Reentrant { get; } = new();

    /// <summary>
    ///     VOICEROIDボイス提供
    /// </summary>
    private readonly HitVoiceVoiceProvider _voiceProvider;

    /// <summary>
    ///     コンストラクタ
    /// </summary>
    /// <param name="settingManager">VOICEROID設定管理</param>
    /// <param name="languageVoiceProvider">言語ボイス提供</param>
    /// <param name="voiceRegistry">VOICEROIDボイス情報レジストリ</param>
    /// <param name="voiceProvider">VOICEROIDボイス提供</param>
    public SettingSync(
        HitVoiceSettingOwner settingManager,
        LanguageVoiceProvider languageVoiceProvider,
        PInvokeHitVoiceSynthesizeEngine voiceRegistry,
        HitVoiceVoiceProvider voiceProvider)
    {
        _voiceProvider = voiceProvider;

        // 種類変更イベント
        settingManager
           .Select(x => x.Kind)
           .Skip(1)
           .DistinctUntilChanged()
           .Subscribe((int option) =>
            {
                // Skip(1) drops the first Kind value observed, and DistinctUntilChanged drops
                // repeats, so only actual changes reach this check.
                if(Reentrant.IsBusy) { return; }
                using (Reentrant.ProcessStart())
                {

                }
            })
           .AddTo(_d);

        // 変更イベント
        Observable.FromEvent<Cydevex.Extensions.Languages.LanguageTag>(
            (h) => languageVoiceProvider.Changed += h,
            (h) => languageVoiceProvider.Changed -= h)
           .Subscribe((language) =>
            {
               if(Reentrant.IsBusy) { return; }     
               using (Reentrant.ProcessStart())
               {
                   // A language with no mapped voice name is ignored. So is a name the voice
                   // provider cannot resolve.
                   if (languageVoiceProvider.LanguageVoices.TryGetValue(language, out string? voiceName))
                   {
                       HitVoiceInfo? voiceInfo = _voiceProvider.GetVoice(voiceName);
                       if (voiceInfo is not null)
                       {
                           // Ids are compared first so the setting is written only when it would
                           // actually change.
                           if(settingManager.CurrentValue.Kind != voiceInfo.Id)
                           {
                               // This write happens inside the busy scope. Any handler in this
                               // class that it reaches synchronously therefore returns early
                               // instead of reacting to it.
                               settingManager.Kind = voiceInfo.Id;
                           }
                       }
                   }
               }
            })
           .AddTo(_d);


        // リセットイベント
        Observable.FromEvent(
            h => languageVoiceProvider.Reset += h,
            h => languageVoiceProvider.Reset -= h)
           .Subscribe(_ =>
            {
                if (Reentrant.IsBusy) { return; }
                using (Reentrant.ProcessStart())
                {
                    // Takes the first entry of the engine's current voice list. If the list is
                    // empty, the default Kind of a freshly constructed HitVoiceSetting is used
                    // instead.
                    settingManager.Kind = voiceRegistry.HitVoiceInfos.Value.FirstOrDefault()?.Kind
                   ?? new HitVoiceSetting().Kind;
                }
            })
           .AddTo(_d);
    }
}
