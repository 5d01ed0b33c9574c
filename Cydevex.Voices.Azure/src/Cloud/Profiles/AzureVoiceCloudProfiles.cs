/*
 * Keeps the Azure voice cloud profiles, read from a JSON file in the user's local app directory,
 * and the selected profile, which is kept two-way in sync with the SelectedProfile name held by
 * the configuration owner. The constructor fills the collection first and only then binds the
 * selection, because turning a stored name into a profile searches that collection. Add and Remove
 * change the collection, write the whole list back to the file, and save the configuration when
 * the selection moves. Load and save errors are logged and swallowed; a failed load leaves the
 * list empty.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Setting;
using ZLogger;

namespace Cydevex.Voices.Azure.Cloud.Profiles;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceCloudProfiles : IDisposable
{
    private const string AzureVoiceProfilesJson = "azure-voice-profiles.json";


    /// <summary>
    /// Enums are written as strings, read-only properties are skipped, output is indented, and
    /// trailing commas are tolerated when reading.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions =
        new()
        {
            WriteIndented = true,
            AllowTrailingCommas = true,
            IncludeFields = false,
            DefaultIgnoreCondition = JsonIgnoreCondition.Never,
            IgnoreReadOnlyProperties = true,
            IgnoreReadOnlyFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumConverter() },
        };

    [IgnoreDataMember]
    private readonly ILogger<AzureVoiceCloudProfiles> _logger =
        LogManager.CreateLogger<AzureVoiceCloudProfiles>();

    [IgnoreDataMember]
    private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    /// <summary>
    /// The list is stored under the key "Profiles", and Load and Save must use the same key.
    /// </summary>
    private const string ProfilesPropertyName = nameof(Profiles);

    public AzureVoiceCloudProfiles(AzureVoiceConfigurationOwner settingManager)
    {
        Setting = settingManager;
        Profiles = new(Load(settingManager));

        // The stored name becomes the first profile whose Name matches exactly (ordinal,
        // case-sensitive), and a profile goes back as its Name, or null for no selection.
        // RaiseLatestValueOnSubscribe supplies the current value at once, and DistinctUntilChanged
        // suppresses repeated values. The subscription is disposed through _d.
        SelectedProfile = Setting
            .ToReactivePropertySlimAsSynchronized(
                x => x.SelectedProfile,
                name => Profiles.FirstOrDefault(x => x.Name.Equals(name)),
                profile => profile?.Name,
                ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged
            )
            .AddTo(_d);

        // When no name is stored or it matches no profile, the first profile is chosen, or null
        // for an empty list. This goes back to the setting through the binding but is not saved
        // here.
        if (SelectedProfile.Value == null)
        {
            SelectedProfile.Value = Profiles.FirstOrDefault();
        }
    }


    public AzureVoiceConfigurationOwner Setting { get; }
    public ReactivePropertySlim<IAzureVoiceCloudProfile> SelectedProfile { get; }
    public ObservableCollection<IAzureVoiceCloudProfile> Profiles { get; }


    /// <summary>
    /// Any exception while resolving the read path or deserializing is logged, and an empty
    /// sequence is returned instead.
    /// </summary>
    private IEnumerable<IAzureVoiceCloudProfile> Load(IOptionsOwner<AzureVoiceConfiguration> settingManager)
    {
        FilePath filePath = Directories.UserAppLocal.GetFile(AzureVoiceProfilesJson);
        try
        {
            return
                new JsonSettingRegistry(filePath.GetReadPathOrThrow(), _jsonSerializerOptions)
                    .Load<List<IAzureVoiceCloudProfile>>(ProfilesPropertyName);
        }
        catch (Exception ex)
        {
            _logger
                .OnError()
                ?.ZLogError(ex, $"Azure音声プロファイル読み込み失敗。{filePath}");
        }

        return Array.Empty<IAzureVoiceCloudProfile>();
    }

    /// <summary>
    /// Writes a snapshot of the whole current list, replacing what the file held. A failure is only
    /// logged, so callers cannot tell the write failed.
    /// </summary>
    public void Save()
    {
        FilePath filePath = Directories.UserAppLocal.GetFile(AzureVoiceProfilesJson);
        try
        {
            new JsonSettingRegistry(filePath.GetWritePathOrThrow(), _jsonSerializerOptions)
                .Save<List<IAzureVoiceCloudProfile>>(
                    ProfilesPropertyName,
                    Profiles.ToList()
                );
        }
        catch (Exception ex)
        {
            _logger
                .OnError()
                ?.ZLogError(ex, $"Azure音声プロファイル書き込み失敗。{filePath}");
        }
    }

    /// <summary>
    /// Acts as an upsert by name: a profile with the same Name is removed and the new one is
    /// appended at the end. For example, [A, B] plus a new B gives [A, B'] with B' selected. The
    /// configuration is saved so that the selection persists.
    /// </summary>
    public void Add(AzureVoiceCloudProfile newItem)
    {
        IAzureVoiceCloudProfile? old = Profiles.FirstOrDefault(x => x.Name.Equals(newItem.Name));
        if (old != null)
        {
            Profiles.Remove(old);
        }
        Profiles.Add(newItem);
        Save();
        SelectedProfile.Value = newItem;
        Setting.Save();
    }

    /// <summary>
    /// Finds the item by Equals, and does nothing if it is absent. Only when the removed profile
    /// was the selected one does the selection move to the first remaining profile (null if none)
    /// and the configuration get saved.
    /// </summary>
    public void Remove(IAzureVoiceCloudProfile remove)
    {
        IAzureVoiceCloudProfile? old = Profiles.FirstOrDefault(x => x.Equals(remove));
        if (old != null)
        {
            Profiles.Remove(old);
            Save();
            if (remove.Equals(SelectedProfile.Value))
            {
                SelectedProfile.Value = Profiles.FirstOrDefault();
                Setting.Save();
            }
        }
    }
}
