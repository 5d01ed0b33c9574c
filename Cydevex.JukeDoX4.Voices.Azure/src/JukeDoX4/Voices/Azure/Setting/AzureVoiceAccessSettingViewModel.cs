/*
 * Backs the Azure voice connection settings page. It wraps each cloud profile in an
 * AzureVoiceProfileViewModel and keeps the page's selection synchronized both ways with the shared
 * profile store. It also hosts an edit view model and exposes commands that open the regular or
 * mute dictionary and that save or reset the AzureVoiceOption settings. Every reactive member and
 * child view model is added to _d, so disposing this view model tears them all down.
 */
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Voices.Azure.Properties;
using Cydevex.Voices.Azure;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System.Net.Http;
using System.Reactive.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

/// <summary>
/// AzureVoiceSettingのViewModel
/// </summary>
[Disposable]
[Logging]
public sealed partial class AzureVoiceAccessSettingViewModel
    : BindableBase, IHeaderItemAware
{
    private readonly IOptionsOwner<AzureVoiceOption> _settingManager;

    private readonly IOptionsOwner<AzureVoiceConfiguration> _configurationManager;

    private readonly AzureVoiceCloudProfiles _profiles;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="settingManager"></param>
    /// <param name="configurationManager"></param>
    /// <param name="voiceSystem"></param>
    /// <param name="profiles"></param>
    /// <param name="httpClient"></param>
    /// <param name="dictionaryService"></param>
    public AzureVoiceAccessSettingViewModel(
        IOptionsOwner<AzureVoiceOption> settingManager,
        IOptionsOwner<AzureVoiceConfiguration> configurationManager,
        AzureVoiceSystem voiceSystem,
        AzureVoiceCloudProfiles profiles,
        HttpClient? httpClient,
        IDictionaryService dictionaryService)
    {
        VoiceSystem = voiceSystem;

        _settingManager = settingManager;
        _configurationManager = configurationManager;
        _profiles = profiles;

        // The collection follows profiles.Profiles and creates one wrapper per profile. All
        // wrappers share the same option owners and the same HTTP client, which may be null.
        Profiles =
            profiles
            .Profiles
            .ToReadOnlyReactiveCollection(profile => new AzureVoiceProfileViewModel(
                profile,
                profiles,
                settingManager, _configurationManager,
                httpClient))
            .AddTo(_d);

        // The binding runs both ways. A store selection maps to the first wrapper whose Profile
        // equals it, or to null if none matches. A UI selection writes back its Profile, or null
        // when cleared. Profiles must be built before this line because the conversion reads it.
        SelectedProfile =
            _profiles
            .SelectedProfile
            .ToReactivePropertySlimAsSynchronized(
                slim => slim.Value,
                profile => Profiles.FirstOrDefault(x => x.Profile.Equals(profile)),
                model => model?.Profile,
                ReactivePropertyMode.Default)
            .AddTo(_d);

        EditViewModel =
            new AzureVoiceEditViewModel(profiles, httpClient, settingManager, _configurationManager)
            .AddTo(_d);

        Dictionary =
            new ReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.Dictionary))
            .AddTo(_d);

        ShowMuteDictionary =
            new ReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.MuteDictionary))
            .AddTo(_d);

        Save =
            new ReactiveCommand()
            .WithSubscribe(OnSave)
            .AddTo(_d);

        Reset =
            new ReactiveCommand()
            .WithSubscribe(OnReset)
            .AddTo(_d);

        // Writes each selection back to the store's SelectedProfile, including the current value
        // emitted when the subscription starts.
        SelectedProfile
            .Subscribe(OnProfileSelected)
            .AddTo(_d);
    }

    /// <inheritdoc/>
    public string Header { get; } = "Azureクラウド音声接続設定";

    /// <summary>
    /// Azureリージョンのイメージ
    /// </summary>
    public static ImageSource AzureRegion { get; } = GetImage();

    /// <summary>
    /// Azure声システム本体
    /// </summary>
    public AzureVoiceSystem VoiceSystem { get; }

    /// <summary>
    /// プロファイルコレクション
    /// </summary>
    public ReadOnlyReactiveCollection<AzureVoiceProfileViewModel> Profiles { get; }

    /// <summary>
    /// 選択されているプロファイル
    /// </summary>
    public ReactivePropertySlim<AzureVoiceProfileViewModel?> SelectedProfile { get; }

    /// <summary>
    /// アプリケーション設定編集用モデル
    /// </summary>
    public AzureVoiceEditViewModel EditViewModel { get; }

    /// <summary>
    /// Opens the regular dictionary through the dictionary service.
    /// </summary>
    public ReactiveCommand Dictionary { get; }

    /// <summary>
    /// 非表示発声辞書を呼び出すコマンド
    /// </summary>
    public ReactiveCommand ShowMuteDictionary { get; }

    /// <summary>
    /// 保存処理
    /// </summary>
    public ReactiveCommand Save { get; }

    /// <summary>
    /// 復元処理
    /// </summary>
    public ReactiveCommand Reset { get; }

    private void OnProfileSelected(AzureVoiceProfileViewModel? obj)
    {
        _profiles.SelectedProfile.Value = obj?.Profile;
    }

    private void OnReset()
    {
        // Resets only the AzureVoiceOption owner and leaves the configuration owner untouched.
        _settingManager.Reset();
    }

    private void OnSave()
    {
        // Persists only the AzureVoiceOption settings. Configuration values are not saved here.
        _settingManager.Save();
    }

    /// <summary>
    /// Called once by the static AzureRegion initializer, so every instance shares the same image.
    /// </summary>
    private static BitmapSource GetImage()
    {
        // GetHbitmap creates a GDI bitmap handle from the resource image. The conversion then
        // copies it into a WPF BitmapSource with no palette and the full image area.
        var hBitmap = Resources.Azure_Voice_Region.GetHbitmap();
        var source =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                nint.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        return source;
    }
}
