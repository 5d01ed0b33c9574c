/*
 * Holds one voice's descriptive data as an immutable record compared by value.
 */
using Cydevex.Voices.Azure.Setting;

namespace Cydevex.Voices.Azure.Voice;

/// <summary>
/// The sample rate is kept as text, not as a number.
/// </summary>
public sealed record AzureVoiceValue(string Name, string DisplayName, string LocalName, string ShortName, AzureVoiceGender Gender, string Locale, string SampleRateHertz, string VoiceType);
