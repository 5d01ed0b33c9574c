using System.ComponentModel.DataAnnotations;
using Cydevex.Extensions;

namespace Cydevex.Voices.Sapi;

/// <summary>
/// Diff information for <see cref="SapiSetting" />.
/// </summary>
public sealed record SapiSettingDiff
{
    /// <summary>
    /// Set the speaker.
    /// </summary>
    public string? Voice { get; init; } = null;
    
    /// <summary>
    /// Set the volume.
    /// </summary>
    [Range(0, 100)]
    public int? Volume { get; init; } = null;

    /// <summary>
    /// Set the speed.
    /// <remarks> 1 becomes 0.7 times faster by changing the SAPI value to +-1.</remarks>
    /// <see href="https://www.microsoft.com/en-us/download/details.aspx?id=10121" />
    /// </summary>
    [Range(0, 20)]
    public int? Speed { get; init; } = null;

    /// <summary>
    /// Change the speed.
    /// </summary>
    public float? Fast {get; init;} = null;
    
    /// <summary>
    /// Turns SAPI's HighCutFilter on or off.
    /// </summary>
    public bool? HighCutFilter { get; init; } = null;

    /// <summary>
    /// Apply diff on setting.
    /// </summary>
    /// <param name="setting">Base setting.</param>
    /// <returns>Sapi setting with diff.</returns>
    public SapiSetting Apply(SapiSetting setting) => new SapiSetting()
        {
            Voice = this.Voice ?? setting.Voice,
            Volume = this.Volume ?? setting.Volume,
            Speed = this.Speed ?? setting.Speed,
            Fast = this.Fast ?? setting.Fast,
            HighCutFilter = this.HighCutFilter ?? setting.HighCutFilter,
        };
}
