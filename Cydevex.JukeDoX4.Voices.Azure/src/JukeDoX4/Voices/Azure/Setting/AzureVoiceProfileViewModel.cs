/*
 * Presents one Azure voice cloud profile on a settings screen, with commands to replace its key,
 * remove it and check its availability. The constructor builds one enable signal from whether the
 * shared profile collection contains this profile, and all three commands follow it. Key updates
 * apply only to the concrete AzureVoiceCloudProfile type and are persisted by saving the whole
 * collection. Validation writes the returned status text into Status for display.
 */
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

[Disposable("_d")]
public sealed partial class AzureVoiceProfileViewModel
{
    private readonly IOptionsOwner<AzureVoiceOption> _manager;
    private readonly IOptionsOwner<AzureVoiceConfiguration> _configurationManager;
    private readonly HttpClient _httpClient;

    public AzureVoiceProfileViewModel(IAzureVoiceCloudProfile profile,
        AzureVoiceCloudProfiles profiles,
        IOptionsOwner<AzureVoiceOption> manager,
        IOptionsOwner<AzureVoiceConfiguration> configurationManager,
        HttpClient httpClient)
    {
        _manager = manager;
        _configurationManager = configurationManager;
        _httpClient = httpClient;

        Profile = profile;
        Profiles = profiles;

        // Status stays empty until Validate reports. It, the enable signal and the commands are
        // added to _d so they are released with this view model.
        Status = new ReactivePropertySlim<string>("")
            .AddTo(_d);
        // Emits true while profiles.Profiles contains this profile. ToReactiveCommand(true) starts
        // each command enabled before the first value arrives.
        var canExecute = profiles.Profiles
            .ToReadOnlyReactivePropertySlim()
            .Select(x => x.Contains(Profile))
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);

        UpdateAccessKey = canExecute.Select(x => x)
            .ToReactiveCommand(true)
            .WithSubscribe(OnUpdateAccessKey)
            .AddTo(_d);
        Remove = canExecute.Select(x => x)
            .ToReactiveCommand(true)
            .WithSubscribe(OnRemove)
            .AddTo(_d);
        Validate = canExecute.Select(x => x)
            .ToReactiveCommand(true)
            .WithSubscribe(OnValidate)
            .AddTo(_d);
    }

    public IAzureVoiceCloudProfile Profile { get; }
    public AzureVoiceCloudProfiles Profiles { get; }

    public string Name => Profile.Name;
    /// <summary>
    /// These endpoint values exist only on AzureVoiceCloudProfile, so other profile types show an
    /// empty string.
    /// </summary>
    public string AccessTokenEndPoint => (Profile as AzureVoiceCloudProfile)?.AccessTokenEndPoint ?? "";
    public string ListVoicesEndPoint => (Profile as AzureVoiceCloudProfile)?.ListVoicesEndPoint ?? "";
    public string SynthesizeEndPoint => (Profile as AzureVoiceCloudProfile)?.SynthesizeEndPoint ?? "";
    public ReactivePropertySlim<string> Status { get; }

    public ReactiveCommand Remove { get; }
    public ReactiveCommand UpdateAccessKey { get; }
    public ReactiveCommand Validate { get; }

    private async void OnUpdateAccessKey()
    {
        var encryptedKey = PasswordDialog.ShowDialog("Azure音声サービスキー", "Azure音声サービスのキーを入力してください");

        // A null dialog result leaves the key and the saved profiles unchanged.
        if (encryptedKey != null)
        {
            if (Profile is AzureVoiceCloudProfile profile)
            {
                // The dialog text goes through AzureVoiceCloudProfile.Encrypt before it is stored,
                // and Save then writes the whole collection.
                profile.EncryptedKey = AzureVoiceCloudProfile.Encrypt(encryptedKey);
                Profiles.Save();
            }
        }
    }

    private void OnRemove()
    {
        Profiles.Remove(Profile);
    }

    private async void OnValidate()
    {
        // Reads the configuration current at the time of the call. CancellationToken.None means
        // this check cannot be cancelled from here.
        var s = await Profile.GetAvailability(_httpClient, _configurationManager.CurrentValue, CancellationToken.None);
        Status.Value = s.Status;
    }
}
