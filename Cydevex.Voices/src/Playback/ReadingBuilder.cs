/*
 * Turns a text segment into a stream of audio by tokenizing it and repeatedly asking the handler
 * registry for the handler of the first remaining token, which then claims a leading range of
 * tokens. Run streams audio from audio handlers, and from rewrite handlers, whose rewritten text
 * is run again recursively with its own state. DryRun walks the same loop without producing audio
 * and only advances state. After a non-rewrite range, every registered handler sees each of its
 * tokens, so the shared TokenHandlerState carries context forward to later ranges.
 */
namespace Cydevex.Voices.Playback;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

[SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
[Logging("StaticLogger", "_logger")]
public sealed partial class ReadingBuilder {
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("ReadingBuilder");

    private readonly ITokenHandlerRegistry _handlerRegistry;
    private readonly ReadingTokenizer _tokenizer;

    [IgnoreDataMember]
    private readonly ILogger<ReadingBuilder> _logger = LogManager.CreateLogger<ReadingBuilder>();

    public ReadingBuilder(ReadingTokenizer tokenizer, ITokenHandlerRegistry handlerRegistry) {
        this._tokenizer = tokenizer;
        this._handlerRegistry = handlerRegistry;
    }

    /// <summary>
    /// Runをドライランで実行し、状態更新を行う。
    /// </summary>
    /// <param name="text"></param>
    /// <param name="state"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async ValueTask<None> DryRun(StringSegment text, TokenHandlerState state, CancellationToken cancellationToken) {
        this._logger.OnDebug()?.ZLogDebug($"読み上げ開始前テキスト文脈解析開始\r\n{text}");
        // The tokens are put into an array so the loop can peek at the first token and slice off
        // consumed ranges without tokenizing again.
        ReadOnlyMemory<ReadingToken> tokens = this._tokenizer.TokenizeTag(new(text)).ToArray().AsMemory();
        this._logger.OnDebug()?.ZLogDebug($"読み上げ開始前テキスト文脈解析 - トークナイズ\r\n{tokens.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
        while (!tokens.IsEmpty) {
            cancellationToken.ThrowIfCancellationRequested();
            // Yields once per range so that a long text does not run the whole walk synchronously
            // before the first await completes.
            await Task.Yield();
            var handler = this._handlerRegistry.GetHandler(tokens.Span[0], state);
            var range = handler.GetRange(tokens, state);
            // Rewrite ranges leave the state unchanged here, matching Run, where their tokens are
            // replaced by rewritten text that is processed against a separate state.
            if (handler is IRewriteTokenHandler) {
                this._logger.OnDebug()?.ZLogDebug($"読み上げ開始前テキスト文脈解析 - IRewriteTokenHandlerで書き換えられる範囲はカット{handler}\r\n{range.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
            } else {
                this._logger.OnDebug()?.ZLogDebug($"読み上げ開始前テキスト文脈解析 - 状態更新{handler}\r\n{range.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
                this.UpdateState(range, state);
            }
            // The loop moves forward only by the handler's range length. For example, with 5
            // tokens and a range of 2, the next pass starts at the third token. A zero-length
            // range would leave the tokens unchanged.
            tokens = tokens.Slice(range.Length);
        }
        this._logger.OnDebug()?.ZLogDebug("読み上げ開始前テキスト文脈解析終了。");
        return None.Default;
    }

    /// <summary>
    /// 指定したテキストを音声に変換する。
    /// </summary>
    /// <param name="text"></param>
    /// <param name="state"></param>
    /// <param name="cancellationToken"></param>
    public async IAsyncEnumerable<IAudioData> Run(StringSegment text, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken) {
        this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト解析開始\r\n{text}");
        ReadOnlyMemory<ReadingToken> tokens = this._tokenizer.TokenizeTag(new(text)).ToArray().AsMemory();
        this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト文脈解析 - トークナイズ\r\n{tokens.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
        while (!tokens.IsEmpty) {
            cancellationToken.ThrowIfCancellationRequested();
            var handler = this._handlerRegistry.GetHandler(tokens.Span[0], state);
            var range = handler.GetRange(tokens, state);
            // The rewrite check comes first, so a handler that is both a rewrite and an audio
            // handler is treated as a rewrite.
            if (handler is IRewriteTokenHandler rewriteTokenHandler) {
                this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト文脈解析 - IRewriteTokenHandler{rewriteTokenHandler}\r\n{range.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
                await foreach (var audioData in this.HandleRewrite(rewriteTokenHandler, range, state, cancellationToken)) {
                    yield return audioData;
                }
            } else if (handler is IAudioTokenHandler audioTokenHandler) {
                this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト文脈解析 - IAudioTokenHandler{audioTokenHandler}\r\n{range.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
                await foreach (var audioData in audioTokenHandler.Handle(range, state, cancellationToken)) {
                    yield return audioData;
                }
                // State is updated only after all audio for the range has been yielded, so the
                // handler produces audio against the state as it stood before its own tokens.
                this.UpdateState(range, state);
            } else {
                this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト文脈解析 - ITokenHandler{handler}\r\n{range.ToEnumerable().Select(x => x.StringSegment).ToStrings(", ")}");
                // These handlers produce no audio. Their range only feeds the state.
                this.UpdateState(range, state);
            }
            tokens = tokens.Slice(range.Length);
        }
        this._logger.OnDebug()?.ZLogDebug($"読み上げテキスト解析終了。");
    }

    /// <summary>
    /// RewriteTokenHandlerによる書き換え処理を行う。
    /// </summary>
    /// <param name="rewriteTokenHandler"></param>
    /// <param name="range"></param>
    /// <param name="state"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async IAsyncEnumerable<IAudioData> HandleRewrite(IRewriteTokenHandler rewriteTokenHandler, ReadOnlyMemory<ReadingToken> range, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken) {
        // Each result carries rewritten text, the state to read it with, and initial tokens used
        // to seed that state.
        await foreach (var rewriteTokenHandlerResult in rewriteTokenHandler.Handle(range, state, cancellationToken).ConfigureAwait(false)) {
            // Before the rewritten text is run, every initial token is fed to every registered
            // handler against StateInRange, not against the outer state.
            foreach (var token in rewriteTokenHandlerResult.RewriteStateInitialToken.ToEnumerable()) {
                foreach (var h in this._handlerRegistry.All.Values) {
                    h.UpdateState(token, rewriteTokenHandlerResult.StateInRange);
                }
            }
            // This is a recursive call to Run. The outer state passed to HandleRewrite is not
            // updated by it.
            await foreach (var audioData in this.Run(rewriteTokenHandlerResult.Rewritten, rewriteTokenHandlerResult.StateInRange, cancellationToken).ConfigureAwait(false)) {
                // Every audio piece from the rewritten text is tagged with the tokens of the
                // original range, not the rewritten ones.
                audioData.OriginalTokens = range.ToReadOnlyList();
                yield return audioData;
            }
        }
    }

    /// <summary>
    /// Feeds the tokens in order. For each token, all registered handlers update the state before
    /// any handler sees the next token.
    /// </summary>
    private void UpdateState(ReadOnlyMemory<ReadingToken> tokens, TokenHandlerState state) {
        foreach (var token in tokens.ToEnumerable()) {
            foreach (var h in this._handlerRegistry.All.Values) {
                h.UpdateState(token, state);
            }
        }
    }
}
