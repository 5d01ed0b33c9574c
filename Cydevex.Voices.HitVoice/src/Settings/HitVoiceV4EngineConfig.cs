/*
 * Settings record holding the V4 engine's DLL path and voice folder, each defaulting to a location
 * under the application directory.
 */
using Cydevex.Extensions.Location;

namespace Cydevex.Voices.HitVoice.Settings;

public sealed record HitVoiceV4EngineConfig
{
    /// <summary>
    /// Init-only, so a caller can replace this default only while creating the record, for example
    /// in an object initializer or a `with` expression.
    /// </summary>
    public SpecialPath V4DllPath { get; init; }
        = new(SpecialDirectory.Application, @"voice\HitVoiceV4\HitVoice.dll");
    public SpecialPath V4VoicePath { get; init; }
        = new(SpecialDirectory.Application, @"voice\HitVoiceV4");
}
