/*
 * Represents one selectable voice for a language: Use mirrors whether the provider maps that
 * language to this voice, and toggling Use sets or unsets that mapping.
 */
using System;
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices;
using Cydevex.Voices.Setting;

namespace Cydevex.JukeDoX4.Voices.Setting;

[Disposable("_d")]
public sealed partial class LanguageVoiceItem : IDisposable
{
  internal LanguageVoiceItem(LanguageTag language, IVoice voice, LanguageVoiceProvider languageVoiceProvider)
  {
    Language = language;
    Voice = voice;
    LanguageVoiceProvider = languageVoiceProvider;
    var isUsed = LanguageVoiceProvider.LanguageVoices.TryGetValue(Language, out var v) && Voice.Is(v);
    // RaiseLatestValueOnSubscribe makes the subscription below run OnNext immediately, so
    // construction calls Set or Unset with the initial state; DistinctUntilChanged keeps provider
    // updates that already match Use from looping back.
    Use = new ReactivePropertySlim<bool>(isUsed, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
    languageVoiceProvider.Changed += CommunicatorOnChanged;
    Use.Subscribe(OnNext).AddTo(_d);
  }

  public LanguageTag Language { get; }

  public IVoice Voice { get; }

  public LanguageVoiceProvider LanguageVoiceProvider { get; }

  public ReactivePropertySlim<bool> Use { get; }

  private void CommunicatorOnChanged(LanguageTag languageTag)
  {
    // Only changes for this item's own language are relevant.
    if (!languageTag.Equals(Language))
    {
      return;
    }

    if (LanguageVoiceProvider.LanguageVoices.TryGetValue(Language, out var s) && Voice.Is(s))
    {
      Use.Value = true;
    }
    else
    {
      Use.Value = false;
    }
  }

  /// <summary>
  /// Runs for the initial value and for each distinct change of Use.
  /// </summary>
  private void OnNext(bool use)
  {
    if (use)
    {
      LanguageVoiceProvider.Set(Language, Voice);
    }
    else
    {
      LanguageVoiceProvider.Unset(Language, Voice);
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Repeat calls return early; the Changed handler is removed even when not disposing.
  /// </summary>
  private void Dispose(bool disposing)
  {
    if (disposedValue)
    {
      return;
    }

    if (disposing)
    {
      _d.Dispose();
    }

    DiscardHugeMember();

    disposedValue = true;
  }

  private void DiscardHugeMember()
  {
    LanguageVoiceProvider.Changed -= CommunicatorOnChanged;
  }
}
