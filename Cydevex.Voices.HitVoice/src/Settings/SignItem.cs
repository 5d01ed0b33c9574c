/*
 * Immutable pairing of a SignGroup with a kind string, both fixed at construction.
 */
namespace Cydevex.Voices.HitVoice.Settings;

public sealed record SignItem
{
    public SignItem(SignGroup group, string kind)
    {
        Group = group;
        Kind = kind;
    }

    public SignGroup Group { get; }
    public string Kind { get; }
}
