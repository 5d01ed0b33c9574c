/*
 * Holds one language tag with its voice items, both set only at construction.
 */
namespace Cydevex.JukeDoX4.Voices.Setting;

public sealed class LanguageVoiceItemGroup(Cydevex.Extensions.Languages.LanguageTag languageTag, LanguageVoiceItem[] items)
{
  public Cydevex.Extensions.Languages.LanguageTag LanguageTag { get; } = languageTag;

  /// <summary>
  /// Keeps the caller's array itself, not a copy.
  /// </summary>
  public LanguageVoiceItem[] Items { get; } = items;
}
