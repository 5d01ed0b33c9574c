using Cydevex.Voices.WinRT;

namespace JukeDoX4.Tests.Engines;

/// <summary>
/// WinRT speech itself is a Windows component; these records are the part that runs here.
/// </summary>
public sealed class WinRtSettingTests
{
    [Fact]
    public void DiffKeepsThePitchAndDecodeModeItHasNoMemberFor()
    {
        var setting = new WinRtSetting { Pitch = 1.5, AlwaysUseCompatibleDecodeMode = true };

        var applied = new WinRtSettingDiff { Rate = 2.0 }.Apply(setting);

        Assert.Equal(1.5, applied.Pitch);
        Assert.True(applied.AlwaysUseCompatibleDecodeMode);
        Assert.Equal(2.0, applied.Rate);
    }
}
