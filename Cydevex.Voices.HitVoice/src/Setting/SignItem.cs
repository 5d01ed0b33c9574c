namespace Cydevex.Voices.HitVoice.Setting;

/// <summary>
/// 読みきごう
/// </summary>
public sealed record SignItem(SignGroup Group,string Kind);
