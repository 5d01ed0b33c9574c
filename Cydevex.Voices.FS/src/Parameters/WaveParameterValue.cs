/*
 * Holds one wave parameter's current value with its allowed minimum and maximum.
 */
namespace Cydevex.Voices.FS.Parameters;

public struct WaveParameterValue
{
    public double Min { get; set; }
    public double Max { get; set; }
    public double Value { get; set; }
}
