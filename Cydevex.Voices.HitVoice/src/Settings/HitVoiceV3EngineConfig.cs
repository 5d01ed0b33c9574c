/*
 * Settings record holding the V3 engine's DLL path and voice folder, each defaulting to a location
 * under the application directory.
 */
using Cydevex.Extensions.Location;

namespace Cydevex.Voices.HitVoice.Settings;

public sealed record HitVoiceV3EngineConfig
{
    /// <summary>
    /// The default DLL sits inside the default voice folder below, so overriding only one can
    /// separate them.
    /// </summary>
    public SpecialPath V3DllPath { get; init; }
        = new(SpecialDirectory.Application, @"voice\HitVoiceV3\HitVoice.dll");
    public SpecialPath V3VoicePath { get; init; }
        = new(SpecialDirectory.Application, @"voice\HitVoiceV3");
}
