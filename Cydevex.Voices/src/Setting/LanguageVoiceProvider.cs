/*
 * Keeps a map from language tag to voice id text and answers lookups with a fallback to the root
 * tag. Set and Unset change single entries and raise Changed only when an entry actually changes,
 * while UseVoice writes both the voice's own tag and its root. Clear either rebuilds the entries
 * from a registry or empties the map. Either way it raises Changed for each language it touches
 * and then Reset once.
 */
using Microsoft.Extensions.Logging;

using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Voices.Setting;

/// <summary>
/// 言語準拠の既定音声提供者。
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class LanguageVoiceProvider
{
    /// <summary>
    /// 言語のナレーターを取得を試み、有効なナレーターが登録されていない場合は null を返す
    /// </summary>
    public string? Get(LanguageTag stateLanguage)
    {
        // The exact tag is checked first, so a hit here wins even when the root tag maps to a
        // different voice.
        if (LanguageVoices.TryGetValue(stateLanguage, out var voice)) return voice;

        // 指定した言語タグに対応するゲーム音声が無かった場合
        // ルート言語タグを参照する
        var root = stateLanguage.GetRoot();
        // Falls back to the root tag, so a regional tag with no entry of its own still resolves
        // when only its root was set, for example by UseVoice.
        if (root != null && LanguageVoices.TryGetValue(root, out voice)) return voice;

        // 言語に対応するナレーターが指定されていない場合は null
        return null;
    }

    #region 利用状態の設定

    /// <summary>
    /// キャラクタ音声設定に音声への参照を設定する。
    /// </summary>
    public void UseVoice(IVoice voice)
    {
        Set(voice.Language, voice);
        var rootLanguage = voice.Language.GetRootSafe();
        // The root entry is overwritten as well, so the most recent UseVoice for any variant of a
        // root language decides what root-only lookups in Get return.
        if (rootLanguage != null) Set(rootLanguage, voice);
    }

    #endregion

    /// <summary>
    /// 言語のキャラクタ音声を渡されたもので置換する。 既に同じ音声が設定されている場合は何も行わない
    /// </summary>
    public void Set(LanguageTag language, IVoice voice)
    {
        // Comparing through voice.Is against the stored id text keeps repeated calls silent, with
        // no write and no Changed event.
        if (LanguageVoices.TryGetValue(language, out var va) && voice.Is(va)) return;

        LanguageVoices[language] = voice.IdText;

        OnChanged(language);
    }

    /// <summary>
    /// 言語のキャラクタ音声設定を試み、指定された音声と一致する場合は削除する。一致しない場合は何も行わない
    /// </summary>
    public void Unset(LanguageTag language, IVoice voice)
    {
        // 無い場合
        if (!LanguageVoices.TryGetValue(language, out var va)) return;

        // 違う場合
        if (!voice.Is(va)) return;

        // それ以外はすべて削除
        LanguageVoices.Remove(language);

        OnChanged(language);
    }

    public void Clear(CompositeVoiceRegistry? voiceRegistry)
    {
        // With a registry, entries are rebuilt from the registry's languages; without one, every
        // entry is removed.
        if (voiceRegistry != null)
        {
            ResetToDefaultValues();
            _logger.OnDebug()?.ZLogDebugWithPayload(LanguageVoices, $"言語ナレーター設定を規定値に設定");
        }
        else
        {
            ClearAll();
            _logger.OnDebug()?.ZLogDebug($"言語ナレーター設定クリア");
        }
        return;

        // 既定の音声データを読み込む。
        void ResetToDefaultValues()
        {
            // 言語準拠の既定の音声がある場合
            foreach (var language in voiceRegistry.Languages.Value)
            {
                var voice = voiceRegistry?.GetVoice(language);
                if (voice != null)
                {
                    // Unlike Set, this writes and reports without checking, so Changed fires even
                    // when the stored id is unchanged.
                    LanguageVoices[language] = voice.IdText;
                    OnChanged(language);
                }
                else if (LanguageVoices.ContainsKey(language))
                {
                    // A registry language with no voice loses its entry, while languages absent
                    // from the registry are left as they are.
                    LanguageVoices.Remove(language);
                    OnChanged(language);
                }
            }

            OnReset();
        }

        // すべて削除
        void ClearAll()
        {
            // The keys are copied to an array first because removing from the dictionary while
            // enumerating its live key collection would throw.
            foreach (var language in LanguageVoices.Keys.ToArray())
            {
                LanguageVoices.Remove(language);

                OnChanged(language);
            }
            OnReset();
        }
    }

    #region 言語の音声設定

    /// <summary>
    /// 言語既定の音声dictionary (言語タグ,IVoice.IdText)
    /// </summary>
    public Dictionary<LanguageTag, string> LanguageVoices { get; } = [];

    #endregion

    #region event

    public event System.Action<LanguageTag>? Changed;

    public event System.Action? Reset;

    private void OnChanged(LanguageTag obj)
        => Changed?.Invoke(obj);

    private void OnReset()
        => Reset?.Invoke();

    #endregion
}
