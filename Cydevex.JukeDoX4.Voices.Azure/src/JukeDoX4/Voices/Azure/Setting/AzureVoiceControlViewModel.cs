/*
 * Backs the Azure cloud voice settings page. The constructor takes the voice system, cloud
 * profiles, option owner, test player, dictionary service and language voice provider. It exposes
 * them, or their reactive values, as bindable properties. Each user action is a ReactiveCommand
 * whose subscription forwards to one of those services, so the class keeps no state of its own
 * apart from the validation flag and the header. The flag and every command are added to _d, where
 * they are collected together.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Voice;
using Cydevex.Voices.Setting;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceControlViewModel : BindableBase, IHeaderItemAware
{
    [IgnoreDataMember]
    private readonly ILogger<AzureVoiceControlViewModel> _logger = LogManager.CreateLogger<AzureVoiceControlViewModel>();

    private readonly LanguageVoiceProvider _languageVoiceProvider;

    public AzureVoiceControlViewModel(AzureVoiceOptionOwner settingManager, Cydevex.Voices.Azure.AzureVoiceSystem voiceSystem,
        AzureVoiceCloudProfiles profiles, Cydevex.Voices.Azure.AzureVoiceTestPlay testPlay,
        IDictionaryService dictionaryService,
        LanguageVoiceProvider languageVoiceProvider)
    {
        _languageVoiceProvider = languageVoiceProvider;

        // The view binds to these objects directly, so changes pushed by the voice system and test
        // player reach the page without any relay code here.
        AzureVoiceStatus = voiceSystem;
        Profiles = profiles;
        Setting = settingManager;
        Voices = voiceSystem.AzureVoices;
        Sample = testPlay.SampleText;

        AzureAccessValidated = new ReactivePropertySlim<bool>().AddTo(_d);

        UpdateVoices = new ReactiveCommand()
            .WithSubscribe(voiceSystem.UpdateVoices).AddTo(_d);
        Dictionary = new ReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.Speech)).AddTo(_d);
        ShowMuteDictionary = new ReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.Mute)).AddTo(_d);


        // ToReactiveCommand ties each command's CanExecute to the test player's boolean
        // observable, so the play and cancel buttons enable and disable as that state changes.
        TestPlay = testPlay.CanTestPlay.ToReactiveCommand()
            .WithSubscribe(testPlay.TestPlay).AddTo(_d);
        CancelTestPlay = testPlay.CanCancel.ToReactiveCommand()
            .WithSubscribe(testPlay.Cancel).AddTo(_d);
        ShowAzurePortal = new ReactiveCommand().WithSubscribe(OnShowAzurePortal).AddTo(_d);
        // The command has no enable condition of its own and always runs when invoked; whether
        // anything happens is decided inside the lambda.
        UseVoice = new ReactiveCommand().WithSubscribe(() =>
        {
            // The voice is looked up by Setting.VoiceName each time the command runs, so an edited
            // name is picked up; if GetVoice yields null, the command does nothing.
            if (voiceSystem.GetVoice(Setting.VoiceName) is { } v) languageVoiceProvider.UseVoice(v);
        }).AddTo(_d);
        Test = new ReactiveCommand().WithSubscribe(AzureVoiceStatus.Test).AddTo(_d);


        Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
        Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
    }

    public Cydevex.Voices.Azure.AzureVoiceSystem AzureVoiceStatus { get; }

    public AzureVoiceCloudProfiles Profiles { get; }

    public AzureVoiceOptionOwner Setting { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<AzureVoice>> Voices { get; }

    public ReactivePropertySlim<string> Sample { get; }

    public ReactivePropertySlim<bool> AzureAccessValidated { get; }

    public ReactiveCommand UpdateVoices { get; }

    public ReactiveCommand Dictionary { get; }
    public ReactiveCommand ShowMuteDictionary { get; }

    public ReactiveCommand UseVoice { get; }

    public ReactiveCommand TestPlay { get; }

    public ReactiveCommand CancelTestPlay { get; }

    public ReactiveCommand ShowAzurePortal { get; }

    public ReactiveCommand Test { get; }


    public ReactiveCommand Save { get; }

    public ReactiveCommand Reset { get; }

    public string Header { get; } = "Azureクラウド音声設定";

    private void OnShowAzurePortal()
    {
        // UseShellExecute must be true so the address opens in the system's default handler rather
        // than being started as an executable; on .NET Core it defaults to false.
        Process.Start(new ProcessStartInfo("https://aka.ms/Azure") { UseShellExecute = true });
    }

    /// <summary>
    /// Reset and Save act only on the option owner.
    /// </summary>
    private void OnReset()
    {
        Setting.Reset();
    }

    private void OnSave()
    {
        Setting.Save();
    }
}
