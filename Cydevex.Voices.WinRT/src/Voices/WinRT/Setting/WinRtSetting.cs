/*
 * Holds one immutable set of WinRT voice parameters, with defaults and allowed ranges declared
 * through attributes, and derives adjusted copies from a shared VoiceOption. Apply builds a new
 * record with a with-expression, so the instance it is called on is left untouched. Only Volume,
 * Rate and Fast can change that way, while Id, Pitch and the flags carry over as they are.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Cydevex.SourceGenerators.Args;
using Cydevex.Voices.Converters;
using Cydevex.Voices.Setting;
using VoiceOption = Cydevex.Voices.Setting.VoiceOption;

namespace Cydevex.Voices.WinRT.Setting;

public sealed record WinRtSetting
{
    public const string PropertyName = "WinRtSetting";

    [DefaultValue("")]
    public string Id
    {
        get;
        init
        {
            if (field == value) return;
            field = value;
        }
    } = "";

    [DefaultValue(1.0)]
    [Range(minimum: 0.0, maximum: 1.0)]
    public double Volume
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    } = 1.0;

    [DefaultValue(1.0)]
    [Range(minimum: 0.0, maximum: 2.0)]
    public double Pitch
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    } = 1.0;

    [DefaultValue(1.0)]
    [Range(minimum: 0.5, maximum: 6.0)]
    public double Rate
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    } = 1.0;

    [DefaultValue(1f)]
    [Range(minimum: .01f, maximum: 10.0)]
    public float Fast
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    } = 1f;

    [DefaultValue(false)]
    public bool HighCutFilter
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    }

    [DefaultValue(false)]
    public bool AlwaysUseCompatibleDecodeMode
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    }

    public bool TestPlayOnChange
    {
        get;
        init
        {
            if (field.Equals(obj: value)) return;
            field = value;
        }
    }

    /// <summary>
    /// Each shared value is used only when its Use flag is set; otherwise the current value stays.
    /// Shared volume is clamped to 0–1, matching the Range on Volume, while Fast is copied without
    /// any clamping.
    /// </summary>
    public WinRtSetting Apply(VoiceOption voiceOption)
    {
        return this with
        {
            Volume = GetVolume(useSharedOption: voiceOption.UseVolume, ratio: voiceOption.Volume,
                currentValue: Volume),
            Rate = GetSpeed(useSharedOption: voiceOption.UseSpeed, ratio: voiceOption.Speed, currentValue: Rate),
            Fast = voiceOption.UseFast ? voiceOption.Fast : Fast
        };

        // Clamping happens in float before widening to double, so a ratio of 1.3 becomes 1.0 and
        // -0.2 becomes 0.0.
        static double GetVolume(bool useSharedOption, float ratio, double currentValue)
            => useSharedOption ? Math.Clamp(ratio, 0f, 1f) : currentValue;

        // Shared speed is an offset around zero, so 1 is added before clamping to the 0.5–6 range
        // on Rate: Speed 0.5 gives Rate 1.5, and Speed -0.8 gives 0.2, which is raised to 0.5.
        static double GetSpeed(bool useSharedOption, float ratio, double currentValue)
            => useSharedOption ? Math.Clamp(ratio + 1d, 0.5, 6d) : currentValue;
    }
}
