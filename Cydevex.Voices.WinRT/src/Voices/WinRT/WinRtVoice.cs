/*
 * Wraps a WinRT VoiceInformation as a voice record that exposes its id, display name and parsed
 * language tag along with fixed engine metadata, and matches a lookup string against the voice's
 * id or display name.
 */
using System.Runtime.CompilerServices;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Reactive;
using Cydevex.Voices.WinRT.Synthesize;
using Windows.Media.SpeechSynthesis;
namespace Cydevex.Voices.WinRT;

public sealed record WinRtVoice : IVoice, IVoiceId<string>
{
    public const string Engine = "WinRT音声";
    
    private readonly VoiceInformation voiceInformation;
    private readonly LanguageTag language;
    /// <summary>
    /// Fixed engine metadata: priority 200, embedded true, and cloud left at false, since nothing
    /// in the record assigns these fields again.
    /// </summary>
    private readonly int enginePriority = 200;
    private readonly bool isEmbedded = true;
    private readonly bool isCloud;

    public WinRtVoice(VoiceInformation voiceInformation)
    {
        this.voiceInformation = voiceInformation;

        // Parsed once here, so Language returns the same tag on every read.
        this.language = LanguageTag.Parse(voiceInformation.Language);
    }

    public VoiceInformation VoiceInformation => this.voiceInformation;

    public string DisplayName => this.VoiceInformation.DisplayName;
    public LanguageTag Language => this.language;

    public string IdText => this.Id;

    public string DisplayEngineName => Engine;

    public int EnginePriority => this.enginePriority;
    public bool IsEmbedded => this.isEmbedded;
    public bool IsCloud => this.isCloud;

    /// <summary>
    /// Uses ordinal, case-sensitive string.Equals and checks the id before the display name;
    /// nameOrId must be non-null because Equals is called on it.
    /// </summary>
    public bool Is(string nameOrId)
    {
        if ( nameOrId.Equals(this.Id) )
        {
            return true;
        }
        if ( nameOrId.Equals(this.DisplayName) )
        {
            return true;
        }
        return false;
    }

    public string Id => this.VoiceInformation.Id;
}
