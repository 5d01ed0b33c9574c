using Cydevex.Extensions.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Settings;
using ZLogger;

namespace Cydevex.Translators.Azure.Profiles;

/// <summary>
/// Azure翻訳の接続設定の一覧
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureTranslatorCloudProfiles : IDisposable
{
    [IgnoreDataMember]
    private readonly ILogger<AzureTranslatorCloudProfiles> _logger = LogManager.CreateLogger<AzureTranslatorCloudProfiles>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    private readonly IOptionsOwner<AzureTranslatorSetting> _setting;
    private readonly AzureTranslatorCloudProfilesSaveOptions _saveOptions;

    /// <summary>
    /// Holds the profile list read from the save file and keeps one profile selected; the setting
    /// stores only the selected profile's name.
    /// </summary>
    public AzureTranslatorCloudProfiles(IOptionsOwner<AzureTranslatorSetting> setting, AzureTranslatorCloudProfilesSaveOptions saveOptions)
    {
        _setting = setting;
        _saveOptions = saveOptions;
        Profiles = new(Load());

        // The stored name selects the first profile of that exact name; without a match the first
        // profile is selected, and null when the list is empty.
        SelectedProfile = new ReactivePropertySlim<IAzureTranslatorCloudProfile>(
                Profiles.FirstOrDefault(x => x.Name.Equals(setting.CurrentValue.SelectedProfile)) ?? Profiles.FirstOrDefault())
            .AddTo(_d);
        SelectedProfile.Subscribe(x => _setting.CurrentValue = _setting.CurrentValue with { SelectedProfile = x?.Name }).AddTo(_d);
    }

    public ReactivePropertySlim<IAzureTranslatorCloudProfile> SelectedProfile { get; }

    public ObservableList<IAzureTranslatorCloudProfile> Profiles { get; }

    private IEnumerable<IAzureTranslatorCloudProfile> Load()
    {
        try
        {
            // A missing or malformed file gives an empty list, so construction never fails here.
            return _saveOptions.JsonSettingRegistry.Load<List<IAzureTranslatorCloudProfile>>(_saveOptions.Key, _saveOptions.JsonSerializerOptions);
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"Azure翻訳プロファイル読み込み失敗。{_saveOptions.JsonSettingRegistry.SettingFile}");
        }

        return Array.Empty<IAzureTranslatorCloudProfile>();
    }

    /// <summary>
    /// Write errors are logged and swallowed.
    /// </summary>
    public void Save()
    {
        try
        {
            _saveOptions.JsonSettingRegistry.Save(_saveOptions.Key, Profiles.ToList(), _saveOptions.JsonSerializerOptions);
        }
        catch (Exception ex)
        {
            _logger.OnError()?.ZLogError(ex, $"Azure翻訳プロファイル書き込み失敗。{_saveOptions.JsonSettingRegistry.SettingFile}");
        }
    }

    /// <summary>
    /// A profile with the same name replaces the earlier one and moves to the end of the list. The
    /// list is saved, the new profile is selected and the setting is saved.
    /// </summary>
    public void Add(IAzureTranslatorCloudProfile newItem)
    {
        var old = Profiles.FirstOrDefault(x => x.Name.Equals(newItem.Name));
        if (old != null)
        {
            Profiles.Remove(old);
        }
        Profiles.Add(newItem);
        Save();
        SelectedProfile.Value = newItem;
        _setting.Save();
    }
}
