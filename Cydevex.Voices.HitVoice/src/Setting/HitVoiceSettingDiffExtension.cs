/*
 * Combines sparse voice-setting diffs and resolves them against a full setting. A diff field that
 * has a value overrides, and an empty field falls back. Merge folds two diffs with the first one
 * winning, and ApplyTo then lays a diff over a complete HitVoiceSetting. Neither method changes
 * its inputs; each builds its result with a record `with` expression.
 */
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.Setting;

public static class HitVoiceSettingDiffExtension
{
    /// <summary>
    /// Each field of the result is the diff's value when it has one, otherwise the current value.
    /// With a null diff every self?. access yields null, so the result equals currentValue field
    /// for field. Example: a diff with Speed 1.5 and no other fields, applied to a setting with
    /// Speed 1.0 and Pitch 0.9, gives Speed 1.5 and Pitch 0.9.
    /// </summary>
    public static HitVoiceSetting ApplyTo(
        this HitVoiceSettingDiff self,
        HitVoiceSetting currentValue
    )
    {
        return currentValue with
        {
            Kind = self?.Kind ?? currentValue.Kind,
            V3Kind = self?.V3Kind ?? currentValue.V3Kind,
            V4Kind = self?.V4Kind ?? currentValue.V4Kind,
            Speed = self?.Speed ?? currentValue.Speed,
            Pitch = self?.Pitch ?? currentValue.Pitch,
            Volume = self?.Volume ?? currentValue.Volume,
            Fast = self?.Fast ?? currentValue.Fast,
            Intonation = self?.Intonation ?? currentValue.Intonation,
            EndPause = self?.EndPause ?? currentValue.EndPause,
            Effect = self?.Effect ?? currentValue.Effect,
            Emotion = self?.Emotion ?? currentValue.Emotion,
            Nasal = self?.Nasal ?? currentValue.Nasal,
            Unvoice = self?.Unvoice ?? currentValue.Unvoice,
            ReadSign = self?.ReadSign ?? currentValue.ReadSign,
            ReadTime = self?.ReadTime ?? currentValue.ReadTime,
            ReadDate = self?.ReadDate ?? currentValue.ReadDate,
            ReadTel = self?.ReadTel ?? currentValue.ReadTel,
            ReadMDate = self?.ReadMDate ?? currentValue.ReadMDate,
            ReadDay = self?.ReadDay ?? currentValue.ReadDay,
            ReadAlpha = self?.ReadAlpha ?? currentValue.ReadAlpha,
            ReadNum = self?.ReadNum ?? currentValue.ReadNum,
            Delimiter = self?.Delimiter ?? currentValue.Delimiter,
            Filter = self?.Filter ?? currentValue.Filter,
        };
    }

    public static HitVoiceSettingDiff Merge(
        this HitVoiceSettingDiff current,
        HitVoiceSettingDiff next
    )
    {
        // A null diff stands for no changes. When one side is null, the other is returned as the
        // same instance rather than a new one. When both sides are null, the result is null.
        if (current == null && next == null)
            return null;
        if (current == null)
            return next;
        if (next == null)
            return current;

        // Field by field, current wins wherever it has a value, and next only fills its gaps.
        // Example: current with Speed 1.2, merged with next holding Speed 0.8 and Pitch 1.1, gives
        // Speed 1.2 and Pitch 1.1. Members of current not listed here carry over unchanged.
        return current with
        {
            Kind = current.Kind.HasValue ? current.Kind : next.Kind,
            V3Kind = current.V3Kind.HasValue ? current.V3Kind : next.V3Kind,
            V4Kind = current.V4Kind.HasValue ? current.V4Kind : next.V4Kind,

            Speed = current.Speed.HasValue ? current.Speed : next.Speed,
            Pitch = current.Pitch.HasValue ? current.Pitch : next.Pitch,
            Volume = current.Volume.HasValue ? current.Volume : next.Volume,
            Fast = current.Fast.HasValue ? current.Fast : next.Fast,

            Intonation = current.Intonation.HasValue ? current.Intonation : next.Intonation,
            EndPause = current.EndPause.HasValue ? current.EndPause : next.EndPause,

            Effect = current.Effect.HasValue ? current.Effect : next.Effect,
            Emotion = current.Emotion.HasValue ? current.Emotion : next.Emotion,

            Nasal = current.Nasal.HasValue ? current.Nasal : next.Nasal,
            Unvoice = current.Unvoice.HasValue ? current.Unvoice : next.Unvoice,

            ReadSign = current.ReadSign ?? next.ReadSign,

            ReadTime = current.ReadTime.HasValue ? current.ReadTime : next.ReadTime,
            ReadDate = current.ReadDate.HasValue ? current.ReadDate : next.ReadDate,
            ReadTel = current.ReadTel.HasValue ? current.ReadTel : next.ReadTel,
            ReadMDate = current.ReadMDate.HasValue ? current.ReadMDate : next.ReadMDate,
            ReadDay = current.ReadDay.HasValue ? current.ReadDay : next.ReadDay,
            ReadAlpha = current.ReadAlpha.HasValue ? current.ReadAlpha : next.ReadAlpha,
            ReadNum = current.ReadNum.HasValue ? current.ReadNum : next.ReadNum,
            Delimiter = current.Delimiter.HasValue ? current.Delimiter : next.Delimiter,

            Filter = current.Filter.HasValue ? current.Filter : next.Filter,
        };
    }
}
