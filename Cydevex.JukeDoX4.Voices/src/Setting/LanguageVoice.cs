/*
 * Keeps a per-language voice choice list in sync with a shared provider and persists it as JSON.
 * The constructor seeds the provider's dictionary from the saved settings and builds one item per
 * matching language and voice. It rebuilds that list whenever the registry's voice or language
 * lists change. Whenever the provider reports a change, the whole dictionary is written back under
 * the same key it was read from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;
using Cydevex.Voices.Setting;
using ZLogger;

namespace Cydevex.JukeDoX4.Voices.Setting;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class LanguageVoice : IDisposable
{
  public LanguageVoice(VoiceOptionOwner setting,
    JsonSettingRegistry settingRegistry,
    LanguageVoiceProvider languageVoiceProvider,
    CompositeVoiceRegistry voiceRegistry)
  {
    Setting = setting;
    SettingRegistry = settingRegistry;
    VoiceRegistry = voiceRegistry;
    LanguageVoiceProvider = languageVoiceProvider;

    // Entries go straight into the provider's dictionary; Dictionary.Add throws if a loaded
    // language is already present there.
    foreach (var item in Load(settingRegistry))
    {
      LanguageVoices.Add(item.Key, item.Value);
    }

    // The first list comes from the registry's current values, so Items is filled before any
    // change arrives.
    Items = new ManualOnlyObservableList<LanguageVoiceItem>([.. CreateVoiceListByLanguage(languageVoiceProvider, voiceRegistry.Voices.Value, voiceRegistry.Languages.Value)]);

    voiceRegistry.Voices
                 .CombineLatest(voiceRegistry.Languages)
                 .Subscribe(obj =>
                 {
                   // Clear, AddRange and Refresh rebuild the list in full; replaced items stay
                   // registered in _d and are disposed only with this object.
                   Items.Clear();
                   Items.AddRange([.. CreateVoiceListByLanguage(LanguageVoiceProvider, obj.Item1, obj.Item2)]);
                   Items.Refresh();
                 }).AddTo(_d);

    languageVoiceProvider.Changed += CommunicatorOnChanged;
  }

  public VoiceOptionOwner Setting { get; }

  public JsonSettingRegistry SettingRegistry { get; }

  public CompositeVoiceRegistry VoiceRegistry { get; }

  public LanguageVoiceProvider LanguageVoiceProvider { get; }

  public Dictionary<LanguageTag, string> LanguageVoices => LanguageVoiceProvider.LanguageVoices;

  public ManualOnlyObservableList<LanguageVoiceItem> Items { get; }

  private void CommunicatorOnChanged(LanguageTag obj)
  {
    Save();
  }

  /// <summary>
  /// A failed read is logged and yields an empty dictionary, so construction continues with no
  /// saved choices.
  /// </summary>
  private Dictionary<LanguageTag, string> Load(JsonSettingRegistry settingRegistry)
  {
    const string name = nameof(LanguageVoices);

    try
    {
      var result = settingRegistry.Load<Dictionary<LanguageTag, string>>(name);
      _logger.OnDebug()?.ZLogDebug($"言語-音声設定ファイル読み込み。");
      return result;
    }
    catch (Exception e)
    {
      _logger.OnError()?.ZLogError(e, $"言語-音声設定ファイル読み込み失敗");
      return [];
    }
  }

  /// <summary>
  /// Writes the provider's dictionary under the key nameof(LanguageVoices); failures are logged,
  /// not thrown.
  /// </summary>
  public void Save()
  {
    const string name = nameof(LanguageVoices);

    try
    {
      SettingRegistry.Save(name, LanguageVoices);
      _logger.OnDebug()?.ZLogDebug($"言語-音声設定ファイル書き込み。");
    }
    catch (Exception e)
    {
      _logger.OnError()?.ZLogError(e, $"言語-音声設定ファイル書き込み失敗");
    }
  }

  /// <summary>
  /// 言語ごとにマージ済みのリストを作る
  /// </summary>
  private IEnumerable<LanguageVoiceItem> CreateVoiceListByLanguage(LanguageVoiceProvider languageVoiceProvider, IReadOnlyList<IVoice> voices, IReadOnlyList<LanguageTag> languages)
  {
    // This is lazy and yields one item per language and voice pair, so a voice matched by several
    // languages appears once under each.
    foreach (var language in languages)
    {
      // A language-only tag takes every voice whose language IsVariantOf it; any other tag needs
      // an exact match.
      if (language.IsLanguageOnly)
      {
        foreach (var voice in voices.Where(x => x.Language.IsVariantOf(language)))
        {
          yield return new LanguageVoiceItem(language, voice, languageVoiceProvider).AddTo(_d);
        }
      }
      else
      {
        foreach (var voice in voices.Where(x => x.Language.Equals(language)))
        {
          yield return new LanguageVoiceItem(language, voice, languageVoiceProvider).AddTo(_d);
        }
      }
    }
  }
}
