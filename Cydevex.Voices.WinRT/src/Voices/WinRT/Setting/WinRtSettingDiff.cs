/*
 * Describes a partial change to a WinRtSetting, where a null property means keep that value. Apply
 * copies the given setting and overrides only the non-null fields, so Pitch,
 * AlwaysUseCompatibleDecodeMode and TestPlayOnChange always come from the input.
 */
using System.ComponentModel.DataAnnotations;

namespace Cydevex.Voices.WinRT.Setting;

public sealed record WinRtSettingDiff
{
    public string? Id
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    }

    [Range(0, 100)]
    public double? Volume
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    }

    [Range(0, 20)]
    public double? Rate
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    }

    public float? Fast
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    }

    public bool? HighCutFilter
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    }

    public WinRtSetting Apply(WinRtSetting setting)
    {
        // For example, a diff holding only Rate = 2 yields the input setting with Rate 2 and every
        // other member unchanged; no range check is made here.
        var res = setting with
        {
            Id = Id ?? setting.Id,
            Volume = Volume ?? setting.Volume,
            Rate = Rate ?? setting.Rate,
            Fast = Fast ?? setting.Fast,
            HighCutFilter = HighCutFilter ?? setting.HighCutFilter
        };
        return res;
    }
}
