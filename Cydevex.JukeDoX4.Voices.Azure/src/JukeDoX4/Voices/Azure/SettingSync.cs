/*
 * Keeps the Azure voice name setting in step with the language-to-voice mapping. On a language
 * change, the handler looks up that language's voice and stores its Id as VoiceName. On a reset
 * event, it stores the Id of the first available Azure voice, or an empty string if there is none.
 * A shared BusyNotifier makes each handler skip events raised while another handler is running, so
 * writing the setting does not start a loop.
 */
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Languages;
using Cydevex.Voices;
using Cydevex.Voices.Azure;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Setting;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.Azure;

/// <summary>
/// 設定同期機構
/// </summary>
/// <param name="settingManager"></param>
/// <param name="languageVoiceProvider"></param>
/// <param name="voiceSystem"></param>
[Disposable]
public sealed partial class SettingSync
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SettingSync(AzureVoiceOptionOwner settingManager, LanguageVoiceProvider languageVoiceProvider, AzureVoiceSystem voiceSystem)
    {
        Reentrant = new BusyNotifier();

        // Skip(1) ignores the value present at subscription time, so only later VoiceName changes
        // reach the handler.
        settingManager
            .Select(x => x.VoiceName)
            .Skip(1)
            .DistinctUntilChanged()
            .Subscribe(option =>
            {
                if (Reentrant.IsBusy) return;

                using var _ = Reentrant.ProcessStart();
            })
            .AddTo(_d);

        Observable
            .FromEvent<LanguageTag>(
            h => languageVoiceProvider.Changed += h,
            h => languageVoiceProvider.Changed -= h)
            .Subscribe(language =>
            {
                if (Reentrant.IsBusy)
                    return;

                using var _ = Reentrant.ProcessStart();

                // A language with no mapped voice, or an Id the voice system does not return,
                // leaves the setting unchanged.
                if (!languageVoiceProvider.LanguageVoices.TryGetValue(language, out var id))
                    return;

                var voice = voiceSystem.GetVoice(id);
                if (voice is null)
                    return;

                // Writing only when the Id actually differs avoids raising a setting change for
                // the same voice.
                if (settingManager.CurrentValue.VoiceName != voice.Id)
                    settingManager.VoiceName = voice.Id;
            })
            .AddTo(_d);

        Observable
            .FromEvent(
                h => languageVoiceProvider.Reset += h,
                h => languageVoiceProvider.Reset -= h)
            .Subscribe(_ =>
            {
                if (Reentrant.IsBusy)
                    return;

                using var __ = Reentrant.ProcessStart();
                settingManager.VoiceName = voiceSystem.AzureVoices.Value.FirstOrDefault()?.Id ?? "";
            })
            .AddTo(_d);
    }

    private BusyNotifier Reentrant { get; }
}
