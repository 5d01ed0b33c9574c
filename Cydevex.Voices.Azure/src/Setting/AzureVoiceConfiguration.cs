/*
 * Defines the Azure voice settings record, with defaults for output format, user agent and
 * selected profile, and an owner class that binds it to the JSON setting registry.
 */
using Cydevex.SourceGenerators.Options;
using Cydevex.Extensions.Options;

namespace Cydevex.Voices.Azure.Setting;

public sealed record AzureVoiceConfiguration
{
    /// <summary>
    /// The default names 24 kHz, 160 kbit/s mono MP3 output.
    /// </summary>
    public string Format { get; init; } = "audio-24khz-160kbitrate-mono-mp3";

    public string UserAgent { get; init; } = "user-agent-real-narrators-version-3";

    public string SelectedProfile { get; init; } = "";
}

[RecordObservableMember(typeof(AzureVoiceConfiguration), "CurrentValue", "Internal", false)]
public sealed partial class AzureVoiceConfigurationOwner : OptionsOwner<AzureVoiceConfiguration>
{
    public AzureVoiceConfigurationOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry, null)
    {
    }
}
