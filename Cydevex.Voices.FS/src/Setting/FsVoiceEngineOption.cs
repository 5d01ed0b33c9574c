/*
 * Defines where the FS engine's DLL and dictionary folder are found, relative to the application
 * directory. It also defines an owner that stores these paths through the JSON setting registry.
 */
using Microsoft.Extensions.Logging;

using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Options;


namespace Cydevex.Voices.FS.Setting;

/// <summary>
/// FS設定
/// </summary>
public sealed record FsVoiceEngineOption
{
    public FsVoiceEngineOption()
    {
        // Defaults point at the engine DLL and the dictionary folder under voice\fs.
        DllFile = new(SpecialDirectory.Application, "voice\\fs\\AFS3AT3.DLL");
        VoiceDirectory = new(SpecialDirectory.Application, "voice\\fs\\dic");
    }
    /// <summary>
    /// Record with-expressions use this copy constructor, which copies both paths.
    /// </summary>
    private FsVoiceEngineOption(FsVoiceEngineOption original)
    {
        this.DllFile = original.DllFile;
        this.VoiceDirectory = original.VoiceDirectory;
    }
    public SpecialPath DllFile { get; init; }//AFS3AT3.DLL
    public SpecialPath VoiceDirectory { get; init; }
}
/// <summary>
/// FsVoiceEngineOption
/// </summary>
/// <param name="settingRegistry"></param>
[RecordObservableMember(typeof(FsVoiceEngineOption), nameof(CurrentValue), "Internal")]
public sealed partial class FsVoiceEngineOptionOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<FsVoiceEngineOption>(settingRegistry)
{
}
