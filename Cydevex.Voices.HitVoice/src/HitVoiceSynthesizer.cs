/*
 * Turns a sequence of tagged source fragments into audio bytes. Each fragment passes through a
 * chain of lazy iterator stages, and each merged run is then handed to a voice-specific
 * synthesizer. ApplyTag carries the running voice setting across tags and rewrites tag text. The
 * mute, symbol, detail and SAPI stages then split text fragments by tokenizing them against
 * dictionary words. CombineContinued joins adjacent fragments of the same kind into one run, and
 * Synthesize awaits text or symbol synthesis for each run in order. Every stage is a yield
 * iterator, so no stage runs and no dictionary is read until Synthesize enumerates.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.Tokenizers;
using Cydevex.Extensions.Text.Tokens;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.HitVoice.Synthesize;
using Cydevex.Voices.HitVoice.Tags;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Tags;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZLogger;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice;

/// <summary>
///   <para>
///     法人向け音声シンセサイザ。
///   </para>
///   <para>
///     入力ソースから音声の合成を行い、書き込み先に書き出す。
///   </para>
/// </summary>
[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class HitVoiceSynthesizer
{
    /// <summary>
    /// Resolves voices by name or ID and supplies the synthesizer for a voice kind. The same
    /// instance serves tag rewriting, the per-voice dictionary lookups and final synthesis.
    /// </summary>
    private readonly HitVoiceSynthesizeSystem _synthesizeSystem;
    /// <summary>
    /// Supplies both the symbol entries, which turn words into pronunciation symbols, and the
    /// detail entries, whose matches are kept as text and marked as in the dictionary.
    /// </summary>
    private readonly HitVoiceDataStoreProvider _hitVoiceDataStoreProvider;
    /// <summary>
    /// Per-voice SAPI entries, consulted only for fragments whose start state enables the SAPI
    /// dictionary.
    /// </summary>
    private readonly SapiDataStoreProvider _sapiDataStoreProvider;
    /// <summary>
    /// Per-voice mute entries. Matching text is emptied rather than removed, so the fragment and
    /// its settings still flow downstream.
    /// </summary>
    private readonly MuteDataStoreProvider _muteDataStoreProvider;
    
    /// <summary>
    ///   インスタンスを初期化する。
    /// </summary>
    /// <param name="synthesizeSystem">合成システム。</param>
    /// <param name="hitVoiceDataStoreProvider"> 法人版／V4 の詳細辞書プロバイダ。 </param>
    /// <param name="sapiDataStoreProvider"> SAPI 辞書プロバイダ。 </param>
    /// <param name="muteDataStoreProvider"> 無音辞書プロバイダ。 </param>
    public HitVoiceSynthesizer(HitVoiceSynthesizeSystem synthesizeSystem, HitVoiceDataStoreProvider hitVoiceDataStoreProvider, SapiDataStoreProvider sapiDataStoreProvider, MuteDataStoreProvider muteDataStoreProvider)
    {
        _synthesizeSystem = synthesizeSystem;
        _hitVoiceDataStoreProvider = hitVoiceDataStoreProvider;
        _sapiDataStoreProvider = sapiDataStoreProvider;
        _muteDataStoreProvider = muteDataStoreProvider;
    }

    /// <summary>
    ///   指定して音声の合成を行い、<see cref="IBufferWriter{T}" /> に書き出す。
    /// </summary>
    /// <param name="source">
    ///   合成の入力ソースとなるテキスト。
    /// </param>
    /// <param name="setting">
    ///   音声設定
    /// </param>
    /// <param name="writer">
    ///   音声データの書き込み先。
    /// </param>
    /// <param name="cancellationToken">
    ///   操作を取り消すために監視される通知を伝達する、キャンセル トークン。
    /// </param>
    /// <returns>
    ///  音声合成。
    /// </returns>
    public async Task Synthesize(IEnumerable<HitVoiceSynthesizeSource> source, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // Token を適用して設定の差分を計算する。
        var embeddedToken = ApplyTag(source, setting);

        // 無音辞書を適用する。
        var muted = ApplyMuteDictionary(embeddedToken);

        // 記号辞書を適用する
        var pluralive = ApplySymbolDictionary(muted);

        // 法人版／V4 の詳細辞書を保持する
        var hitVoiceDictionary = KeepHitVoiceDictionary(pluralive);

        // SAPI 辞書を適用する
        var sapied = ApplySapiDictionary(hitVoiceDictionary);

        // Each fragment is pulled through tag rewriting, every dictionary stage and combining only
        // when this loop asks for the next run. The cancellation token is passed only to the
        // synthesis calls.
        foreach (var single in CombineContinued(sapied))
        {
            if (single == null)
                continue;

            // A run holding symbols takes this branch first. trimPause is the inverse of Pause, so
            // a run whose last item has Pause set is synthesized with trimPause false. Runs
            // without a StartState match neither branch and are skipped.
            if (single.Symbol is { } s && single.StartState is { } ss)
            {
                await SynthesizeSymbol(s, !single.Pause, ss, writer, cancellationToken);
            }
            else if (single.Text is { } t && single.StartState is { } ss2)
            {
                // Text runs are still sent even when their text is empty, for example after a mute
                // match or a dropped tag.
                await SynthesizeText(t, ss2, writer, cancellationToken);
            }
        }
    }

    /// <summary>
    ///   指定したトークンにより音声設定を更新する。
    /// </summary>
    /// <param name="setting">
    ///  設定。
    /// </param>
    /// <param name="token">
    ///   トークン。
    /// </param>
    /// <returns>
    ///   音声設定。
    /// </returns>
    public HitVoiceSettingDiff UpdateSettingByToken(HitVoiceSettingDiff setting, IToken token)
    {
        // A null diff is replaced by an empty one so that every case can use a with expression.
        // Each change returns a new record and leaves the argument untouched.
        setting ??= new HitVoiceSettingDiff();

        switch (token)
        {
            case TagVE.Token emotion:
                {
                    // The raw tag value is cast to the enum and accepted only if it names a
                    // defined member. A value with no matching member returns the diff unchanged.
                    var r = (HitVoiceEmotion)emotion.Value;
                    if (Enum.IsDefined(r))
                    {
                        return setting with { Emotion = r };
                    }

                    return setting;
                }

            case TagVF.Token effect:
                {
                    // Same rule as emotion: an undefined effect value is ignored.
                    var r = (HitVoiceEffect)effect.Value;
                    if (Enum.IsDefined(r))
                    {
                        return setting with { Effect = r };
                    }

                    return setting;
                }

            case TagVI.Token intonation:
                return setting with { Intonation = intonation.Value };

            case TagVK.Token kind:
                {
                    // The tag value is resolved through the synthesize system, and the diff stores
                    // the resolved voice's Id rather than the raw value. An unknown voice leaves
                    // Kind as it was.
                    var r = _synthesizeSystem.GetVoice(kind.Value);
                    return r != null ? setting with { Kind = r.Id } : setting;
                }

            case TagVL.Token longPause:
                return setting with { EndPause = longPause.Value };

            case TagVN.Token nasal:
                // Any nonzero value turns nasal on; for example 2 gives true and 0 gives false.
                return setting with { Nasal = nasal.Value != 0 };

            case TagVP.Token pitch:
                return setting with { Pitch = pitch.Value };

            case TagVS.Token speed:
                return setting with { Speed = speed.Value };

            // VT changes no setting here. Its only effect is in GetTagStringSegment, which drops
            // it for V4 kinds.
            case TagVT.Token:
                return setting;

            case TagVU.Token unvoice:
                // Same nonzero rule as nasal.
                return setting with { Unvoice = unvoice.Value != 0 };

            case TagVV.Token volume:
                return setting with { Volume = volume.Value };

            case TagSvChange.Token change:
                {
                    // IMPORTANT: sv1 は ID で指定する。
                    // IMPORTANT: sv1 の値には先頭に余分な空白が含まれている。最後 sv2 の値には改行などが含まれている。
                    var kind = change.Value.Trim();
                    // After trimming, this is the same lookup as the VK case, so both tag forms
                    // set Kind the same way.
                    var r = _synthesizeSystem.GetVoice(kind);
                    return r != null ? setting with { Kind = r.Id } : setting;
                }

            default:
                // Tokens of any other type leave the diff unchanged.
                return setting;
        }
    }

    /// <summary>
    /// One merged run from CombineContinued, synthesized either as text or as symbols, never both.
    /// It carries the state the run starts in and the diff accumulated over the merged items.
    /// </summary>
    private sealed record FinalHitVoiceSynthesizeSource
    {
        public FinalHitVoiceSynthesizeSource(string? value, HitVoiceSettingDiff? settingAfter, HitVoiceSetting? startState, bool isSymbol, bool pause)
        {
            // isSymbol chooses which of the two properties receives the value. The other stays
            // null, which is what HasText and HasSymbol report.
            Text = isSymbol ? null : value;
            Symbol = isSymbol ? value : null;
            SettingAfter = settingAfter;
            StartState = startState;
            Pause = pause;
        }

        public string? Text { get; }
        public string? Symbol { get; }
        public HitVoiceSettingDiff? SettingAfter { get; }
        public HitVoiceSetting? StartState { get; }
        public bool Pause { get; }
        [MemberNotNullWhen(true, nameof(Text))]
        public bool HasText => Text != null;
        [MemberNotNullWhen(true, nameof(Symbol))]
        public bool HasSymbol => Symbol != null;
        [MemberNotNullWhen(true, nameof(SettingAfter))]
        public bool HasSettingAfter => SettingAfter != null;
        /// <summary>
        /// Used by CombineContinued to keep V4 and non-V4 items apart. It reads the kind from the
        /// state the run started in.
        /// </summary>
        public bool IsV4 => HitVoiceKind.IsV4Kind(StartState!.Kind);
    }

    /// <summary>
    ///   テキスト部分文字列を音声合成し、書き込み先に書き出す。
    /// </summary>
    /// <param name="source">
    ///   合成の入力ソースとなるテキスト。
    /// </param>
    /// <param name="setting">
    ///   音声設定
    /// </param>
    /// <param name="writer">
    ///   出力ストリーム。
    /// </param>
    /// <param name="cancellationToken">
    ///   操作を取り消すために監視される通知を伝達する、キャンセル トークン。
    /// </param>
    /// <returns> 音声合成。 </returns>
    internal async Task SynthesizeText(StringSegment source, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // 法人版音声合成。
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new 
            {
                CallerInfo = CallerInfo.Here(),
                Source = source,
                Setting = setting 
            }, "法人向け音声テキスト合成。");

        // When no synthesizer exists for the kind, this method writes nothing for the run.
        if (_synthesizeSystem.GetSynthesizer(setting.Kind) is { } s)
        {
            await s.Synthesis(source, setting, writer, cancellationToken);
        }
    }

    /// <summary>
    ///   発音記号列を音声合成し、書き込み先に書き出す。
    /// </summary>
    /// <param name="symbol">
    ///   合成の入力ソースとなる発音記号列。
    /// </param>
    /// <param name="trimPause">
    ///   ポーズを削除するかどうか。
    /// </param>
    /// <param name="setting">
    ///   音声設定
    /// </param>
    /// <param name="writer">
    ///   出力ストリーム。
    /// </param>
    /// <param name="cancellationToken">
    ///   操作を取り消すために監視される通知を伝達する、キャンセル トークン。
    /// </param>
    /// <returns> 音声合成。 </returns>
    internal async Task SynthesizeSymbol(string symbol, bool trimPause, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        // 法人版音声合成。
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new 
            {
                CallerInfo = CallerInfo.Here(),
                Symbol = symbol,
                Setting = setting 
            }, "法人向け音声発音記号列合成。");

        // As in SynthesizeText, a missing synthesizer means the symbols produce no output.
        if (_synthesizeSystem.GetSynthesizer(setting.Kind) is { } s)
        {
            await s.SynthesisSymbol(symbol, trimPause, setting, writer, cancellationToken);
        }
    }

    /// <summary>
    /// Walks the sequence once, carrying the setting in effect. Each tag's text is computed against
    /// the setting before the tag, then the tag's diff is applied, so later items start in the
    /// updated state.
    /// </summary>
    private IEnumerable<HitVoiceSynthesizeSource> ApplyTag(IEnumerable<HitVoiceSynthesizeSource> sequence, HitVoiceSetting initialSetting)
    {
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new { CallerInfo = CallerInfo.Here(), InitialSetting = initialSetting }, "法人向け音声タグ書き換え。");

        // Token により音声設定を書き換えてパーサへ通知する。
        var currentSetting = initialSetting;

        foreach (var item in sequence)
        {
            // For a voice-change tag, the start state already carries the new Kind. The rewritten
            // VK text is therefore routed to the synthesizer of the voice being switched to, while
            // every other value stays as it was before the tag.
            if (item != null && item.IsTag && item.TagToken is TagVK.Token)
            {
                var settingBefore = currentSetting;
                var tagText = GetTagStringSegment(item.TagToken, settingBefore);
                currentSetting = item.SettingDiffAfter.ApplyTo(currentSetting);

                yield return item with
                {
                    Text = tagText,
                    Original = item,
                    StartState = settingBefore with { Kind = currentSetting.Kind },
                    AfterState = currentSetting,
                };
            }
            else if (item != null && item.IsTag && item.TagToken is TagSvChange.Token)
            {
                // The same handling for the sv change tag form, whose value names a voice ID.
                var settingBefore = currentSetting;
                var tagText = GetTagStringSegment(item.TagToken, settingBefore);
                currentSetting = item.SettingDiffAfter.ApplyTo(currentSetting);

                yield return item with
                {
                    Text = tagText,
                    Original = item,
                    StartState = settingBefore with { Kind = currentSetting.Kind },
                    AfterState = currentSetting,
                };
            }
            else if (item != null && item.IsTag)
            {
                // Other tags start in the state before them. For example, after a speed tag, the
                // tag item keeps the old speed, and only its AfterState and the following items
                // carry the new one.
                var settingBefore = currentSetting;
                var tagText = GetTagStringSegment(item.TagToken, settingBefore);
                currentSetting = item.SettingDiffAfter.ApplyTo(currentSetting);

                yield return item with
                {
                    Text = tagText,
                    Original = item,
                    StartState = settingBefore,
                    AfterState = currentSetting,
                };
            }
            else
            {
                // Plain items do not change the setting, so both states are the current one.
                yield return item with
                {
                    Original = item,
                    StartState = currentSetting,
                    AfterState = currentSetting
                };
            }
        }
    }

    /// <summary>
    /// Produces the text that replaces a tag in the stream. The returned strings convert implicitly
    /// to a segment.
    /// </summary>
    private StringSegment GetTagStringSegment(ITagToken tagToken, HitVoiceSetting setting)
    {
        if (tagToken is TagVK.Token vk)
        {
            var r = _synthesizeSystem.GetVoice(vk.Value);

            // The native kind of the resolved voice is emitted, not the value from the input. An
            // unknown voice yields empty text, so the tag is dropped.
            return r != null ? $"<VK{r.NativeKind}>" : "";
        }
        else if (tagToken is TagSvChange.Token svChange)
        {
            // IMPORTANT: sv1 は ID で指定する。
            // IMPORTANT: sv1 の値には先頭に余分な空白が含まれている。最後 sv2 の値には改行などが含まれている。
            var kind = svChange.Value.Trim();
            var r = _synthesizeSystem.GetVoice(kind);
            return r != null ? $"<VK{r.NativeKind}>" : "";
        }
        else if (tagToken is TagVS.Token vs)
        {
            // The speed tag is rebuilt from FixedSpeed instead of copying its source text.
            return $"<VS{vs.FixedSpeed}>";
        }
        else if (tagToken is TagVT.Token && HitVoiceKind.IsV4Kind(setting.Kind))
        {
            // IMPORTANT: V4 では <VT1> タグは意味がないので捨てる。
            return "";
        }
        else
        {
            // Any other tag keeps its source text, including VT for non-V4 kinds.
            var s = tagToken.StringSegment;

            return s.Value;
        }
    }

    /// <summary>
    /// Splits text fragments around mute words, turning each match into an empty text item and
    /// leaving fragments in other modes untouched.
    /// </summary>
    private IEnumerable<HitVoiceSynthesizeSource> ApplyMuteDictionary(IEnumerable<HitVoiceSynthesizeSource> sequence)
    {
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new { CallerInfo = CallerInfo.Here() }, "法人向け音声無音辞書適用。");

        // テキストフラグメントを無音辞書を用いて分割し、一致したテキストを空にする。
        foreach (var source in sequence)
        {
            // The voice is resolved from each item's start state, because the mute words depend on
            // the voice.
            var voice = _synthesizeSystem.GetVoice(source.StartState.Kind);

            if (source is { Mode: HitVoiceSynthesizeSourceMode.Text, HasText: true })
            {
                // Mute words are read again for every text fragment, using that fragment's voice.
                var words = _muteDataStoreProvider.GetEntries(voice)
                    .Select(x => x.Word)
                    .ToReadOnlyList();

                // The tokenizer yields matched and unmatched pieces in order, comparing with the
                // invariant culture. Each piece becomes one item whose Original points back to the
                // fragment.
                foreach (var token in source.Text.Value.Tokenize(words, StringComparison.InvariantCulture))
                {
                    if (token.Matched)
                    {
                        _logger
                            .OnInformation()
                            ?.ZLogDebugWithPayload(new { token }, "法人向け音声無音辞書適用。");

                        // A matched word becomes an empty text item rather than being dropped, so
                        // it keeps its settings and its place in the sequence.
                        yield return source with
                        {
                            Text = "",
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Text,
                            Original = source
                        };
                    }
                    else
                    {
                        yield return source with
                        {
                            Text = token.StringSegment,
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Text,
                            Original = source
                        };
                    }
                }
            }
            else
            {
                yield return source;
            }
        }
    }

    private IEnumerable<HitVoiceSynthesizeSource> ApplySymbolDictionary(IEnumerable<HitVoiceSynthesizeSource> sequence)
    {
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new { CallerInfo = CallerInfo.Here() }, "法人向け音声詳細辞書。");

        // Symbol entries are read once, when enumeration starts, and shared by all fragments.
        var symbols = _hitVoiceDataStoreProvider.GetSymbolEntries();

        foreach (var source in sequence)
        {
            // Only fragments in text mode with text are split. Fragments in any other mode or
            // without text pass through unchanged.
            if (source is { Mode: HitVoiceSynthesizeSourceMode.Text, HasText: true })
            {
                foreach (var token in source.Text.Value.Tokenize(symbols, x => x.Word, StringComparison.InvariantCulture))
                {
                    if (token.Matched)
                    {
                        _logger
                            .OnInformation()
                            ?.ZLogDebugWithPayload(new { token }, "法人向け音声詳細辞書適用。");

                        // A match switches the piece to symbol mode and carries the entry's symbol
                        // string. CombineContinued later concatenates such strings, and
                        // SynthesizeSymbol speaks them.
                        yield return source with
                        {
                            Text = null,
                            Symbol = token.Pattern.Sym,
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Symbol,
                            Original = source
                        };
                    }
                    else
                    {
                        // Unmatched text stays in text mode and loses any symbol the source
                        // carried.
                        yield return source with
                        {
                            Text = token.StringSegment,
                            Symbol = null,
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Text,
                            Original = source
                        };
                    }
                }
            }
            else
            {
                yield return source;
            }
        }
    }

    private IEnumerable<HitVoiceSynthesizeSource> KeepHitVoiceDictionary(IEnumerable<HitVoiceSynthesizeSource> sequence)
    {
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new { CallerInfo = CallerInfo.Here() }, "法人向け音声辞書保持。");

        // Detail entries are read once per enumeration and matched through their Word.
        var symbols = _hitVoiceDataStoreProvider.GetEntries();
        var hows = symbols.Proxy(x => x.Word);

        foreach (var source in sequence)
        {
            if (source is { Mode: HitVoiceSynthesizeSourceMode.Text, HasText: true })
            {
                foreach (var token in source.Text.Value.Tokenize(hows, StringComparison.InvariantCulture))
                {
                    // Matched pieces keep their text but become Dictionary mode with
                    // IsInDictionary set. The SAPI stage needs Text mode and IsInDictionary false,
                    // so it leaves them alone.
                    yield return source with
                    {
                        Text = token.StringSegment,
                        Token = new ReadingToken(token),
                        Mode = token.Matched ? HitVoiceSynthesizeSourceMode.Dictionary : HitVoiceSynthesizeSourceMode.Text,
                        Original = source,
                        IsInDictionary = token.Matched
                    };
                }
            }
            else
            {
                yield return source;
            }
        }
    }

    private IEnumerable<HitVoiceSynthesizeSource> ApplySapiDictionary(IEnumerable<HitVoiceSynthesizeSource> sequence)
    {
        _logger
            .OnDebug()
            ?.ZLogDebugWithPayload(new { CallerInfo = CallerInfo.Here() }, "法人向け音声SAPI辞書保持。");

        foreach (var source in sequence)
        {
            // Fragments whose start state is null, or whose SAPI setting is not true, pass through
            // unchanged.
            if (source.StartState?.UseSapiDictionary is not true)
            {
                yield return source;
                continue;
            }

            if (source is { Mode: HitVoiceSynthesizeSourceMode.Text, HasText: true, IsInDictionary: false })
            {
                var voice = _synthesizeSystem.GetVoice(source.StartState.Kind);

                // Entries come from the fragment's own voice and are read into a list once per
                // fragment.
                var hows = _sapiDataStoreProvider.GetEntries(voice).ToReadOnlyList();

                foreach (var token in source.Text.Value.Tokenize(hows, x => x.Word, StringComparison.InvariantCulture))
                {
                    if (token.Matched)
                    {
                        _logger
                            .OnInformation()
                            ?.ZLogDebugWithPayload(new { token }, "法人向け音声SAPI辞書適用。");

                        // A match replaces the word with its reading and stays in text mode, so
                        // the synthesizer reads the replacement as ordinary text.
                        yield return source with
                        {
                            Text = token.Pattern.Reading,
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Text,
                            Original = source
                        };
                    }
                    else
                    {
                        yield return source with
                        {
                            Text = token.StringSegment,
                            Token = new ReadingToken(token),
                            Mode = HitVoiceSynthesizeSourceMode.Text,
                            Original = source
                        };
                    }
                }
            }
            else
            {
                yield return source;
            }
        }
    }

    /// <summary>
    /// Builds the final runs by merging each item into the open run until an item cannot join. The
    /// open run is then yielded, and a new one starts from that item.
    /// </summary>
    private IEnumerable<FinalHitVoiceSynthesizeSource> CombineContinued(IEnumerable<HitVoiceSynthesizeSource> sequence)
    {
        FinalHitVoiceSynthesizeSource? current = null;

        static bool CanCombine(FinalHitVoiceSynthesizeSource current, HitVoiceSynthesizeSource next)
        {
            // Items merge only when symbol-ness matches, V4-ness matches and the open run does not
            // end in a pause. For example, text A without pause, then text B with pause, then text
            // C gives the runs AB and C.
            return current.HasSymbol == next.IsSymbol && !current.Pause && (current.IsV4 == next.IsV4);
        }

        // Starts a run or extends one. When extending, the run's diff is merged with the item's,
        // the first start state is kept, and the newest item's Pause is taken, which CanCombine
        // checks next.
        static FinalHitVoiceSynthesizeSource Next(FinalHitVoiceSynthesizeSource? current, HitVoiceSynthesizeSource next)
        {
            // Starting a run copies the item's diff, start state and pause. A text item with no
            // text starts as an empty string.
            if (current == null)
            {
                // note: 現在結合中でないので、計算を始める。
                return next.IsSymbol ? new FinalHitVoiceSynthesizeSource(next.Symbol, next.SettingDiffAfter, next.StartState, true, next.Pause) : new FinalHitVoiceSynthesizeSource(next.Text?.Value ?? "", next.SettingDiffAfter, next.StartState, false, next.Pause);
            }
            else
            {
                // note: 現在結合中なので、From は現在値の状態を採用する。
                var setting = current.SettingAfter.Merge(next.SettingDiffAfter);

                // note: この時点で記号モードが等しいことを保証している。（現在の記号モードか次の記号モードのどちらかを採用する。）
                return current.HasSymbol && next.IsSymbol ? new FinalHitVoiceSynthesizeSource(current.Symbol + next.Symbol, setting, current.StartState, true, next.Pause) : new FinalHitVoiceSynthesizeSource(current.Text + next.Text?.Value, setting, current.StartState, false, next.Pause);
            }
        }

        foreach (var item in sequence)
        {
            if (current == null)
            {
                // The first item always opens a run.
                current = Next(current, item);
            }
            else if (CanCombine(current, item))
            {
                current = Next(current, item);
            }
            else
            {
                // An item that cannot join closes the open run before starting its own.
                yield return current;

                current = Next(null, item);
            }
        }

        // The last open run is yielded after the loop, and an empty input yields nothing.
        if (current != null)
        {
            yield return current;
        }
    }
}
