/*
 * Turns a caption-tag span of reading tokens into the tokens after its top-level Switch marker,
 * plus their joined text. GetPriority claims tokens that wrap an SCaptionTag.Token. GetRange cuts
 * the input at the End that balances the first Start. Handle passes that range to HandleCore,
 * which requires it to begin with a Start and uses GetSwitchedTokens to pick the part after the
 * Switch. Both scans track nesting with a stack, so inner Start/End pairs never close the span
 * early.
 */
using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX4.Documents.Pptx;
public sealed class SCaptionTagTokenHandler : IRewriteTokenHandler
{
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        if (token.InnerToken is SCaptionTag.Token)
        {
            // Caption-tag tokens get this fixed positive priority, and every other token gets -1,
            // so the handler claims only spans that begin with a caption tag.
            return 1879048192;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// This handler keeps nothing between tokens, so the state passes through untouched.
    /// </summary>
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
    }

    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state)
    {
        if (sourceMemory.IsEmpty)
        {
            return sourceMemory.Slice(0, 0);
        }
        // Holds the Start tokens that are still open, so its count is the current nesting depth.
        var buffer = new Stack<ReadingToken>();
        for (var i = 0; i < sourceMemory.Length; ++i)
        {
            var token = sourceMemory.Span[i];
            if (token is { InnerToken: SCaptionTag.Token x })
            {
                switch (x.Value)
                {
                    case SCaptionTag.SCaptionTagMode.Start:
                        buffer.Push(token);
                        break;
                    case SCaptionTag.SCaptionTagMode.End:
                        buffer.Pop();
                        // Depth zero means this End balances the first Start, and the slice
                        // includes it: Start, a, Switch, b, End, c gives the first five tokens.
                        if (buffer.Count <= 0)
                        {
                            return sourceMemory.Slice(0, i + 1);
                        }
                        break;
                    case SCaptionTag.SCaptionTagMode.Switch:
                        break;
                    default:
                        break;
                }
            }
        }
        // When no End balances the first Start, the whole input is the range.
        return sourceMemory;
    }
    public async IAsyncEnumerable<RewriteTokenHandlerResult> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        yield return await HandleCore(source, state, cancellationToken);
    }
    private ValueTask<RewriteTokenHandlerResult> HandleCore(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, CancellationToken cancellationToken)
    {
        // ドキュメント内の行の情報としてタグの開始が最初に来て終了が最後に来るので最低でも2トークン存在する

        if (source.IsEmpty)
        {
            // Empty input yields no tokens, empty text, a cloned state and an empty remainder.
            return ValueTask.FromResult(new RewriteTokenHandlerResult(source[0..0], "", state.Clone(), source[0..^0]));
        }
        // source[0] is Token<SCaptionTag.SCaptionTagMode.Start>
        if (source.Span[0].InnerToken is not SCaptionTag.Token { Value: SCaptionTag.SCaptionTagMode.Start })
        {
            throw new ArgumentException("", nameof(source));
        }
        var switchedTokens = GetSwitchedTokens(source);
        // Joins the segment text of the chosen tokens in order, treating a null value as an empty
        // string.
        var readText = switchedTokens.ToEnumerable().Select(x => x.StringSegment.Value ?? "").JoinString();
        // The empty remainder marks all of source as consumed, and this path returns the incoming
        // state without cloning it.
        return ValueTask.FromResult(new RewriteTokenHandlerResult(switchedTokens, readText, state, ReadOnlyMemory<ReadingToken>.Empty));
    }
    private static ReadOnlyMemory<ReadingToken> GetSwitchedTokens(ReadOnlyMemory<ReadingToken> sourceMemory)
    {
        if (sourceMemory.IsEmpty)
        {
            return sourceMemory.Slice(0, 0);
        }
        var buffer = new Stack<ReadingToken>();
        int? switchedStart = null;
        for (var i = 0; i < sourceMemory.Length; i++)
        {
            var token = sourceMemory.Span[i];
            if (token is { InnerToken: SCaptionTag.Token x })
            {
                switch (x.Value)
                {
                    case SCaptionTag.SCaptionTagMode.Start:
                        buffer.Push(token);
                        break;
                    case SCaptionTag.SCaptionTagMode.Switch:
                        // Only the first Switch at the outermost depth counts, so Switches inside
                        // nested Start/End pairs are skipped.
                        if (buffer.Count == 1 && switchedStart is null)
                        {
                            switchedStart = i;
                        }
                        break;
                    case SCaptionTag.SCaptionTagMode.End:
                        buffer.Pop();
                        if (buffer.Count <= 0)
                        {
                            // With a Switch, the slice is the tokens strictly between it and this
                            // End: Start, a, Switch, b, c, End gives switchedStart 2, start 3 and
                            // length 2, which is b and c. Without one, start equals i and the
                            // slice is empty.
                            var start = switchedStart is int y ? y + 1 : i;
                            return sourceMemory.Slice(start, i - start);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        int yy;
        // If the span never closes, a Switch yields everything after it; otherwise only the last
        // token is returned.
        if (switchedStart is int yyy)
        {
            yy = yyy + 1;
        }
        else
        {
            var l = sourceMemory.Length;
            yy = l - 1;
            return sourceMemory.Slice(yy, l - yy);
        }
        return sourceMemory[yy..];
    }

}
