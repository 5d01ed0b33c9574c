/*
 * Wraps one synthesis input, either a text or a settings diff, and records which constructor
 * supplied it.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Voices.WinRT.Synthesize;

public sealed record WinRtSynthesizeSource
{
    public WinRtSynthesizeSource(string text)
    {
        IsText = true;
        Text = text;
    }

    public WinRtSynthesizeSource(WinRtSettingDiff setting)
    {
        IsSetting = true;
        Setting = setting;
    }

    public string? Text { get; init; }

    public WinRtSettingDiff? Setting { get; init; }

    /// <summary>
    /// After IsText is checked as true, nullable analysis treats Text as non-null; only the string
    /// constructor sets this flag.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Text))]
    
    public bool IsText { get; }

    [MemberNotNullWhen(true, nameof(Setting))]
    
    public bool IsSetting { get; }
}
