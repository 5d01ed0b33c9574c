/*
 * Turns a run of reading tokens enclosed in translate start and end tags into translated text.
 * GetPriority claims only translate start tokens. UpdateState uses the start tag's value to set
 * and lock the voice and language in the shared TokenHandlerState. GetRange cuts the input at the
 * end tag that closes the first start tag. Handle joins the text between the tags, sends it to the
 * translator and yields one result. Handle requires the range to begin with a translate start
 * token, which is how GetRange's slices begin.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Translation.Azure;
using Cydevex.SourceGenerators.Logging;
using Cydevex.SourceGenerators.Parsing;
using Cydevex.Voices;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace Cydevex.Translators.Playback;

[Logging("StaticLogger",
    "_logger")]
public sealed class TranslateTokenHandler : IRewriteTokenHandler
{
    private readonly ITranslator _translator;
    private readonly ITranslateTargetProvider _targetProvider;
    private readonly ITranslationLanguage _translationLanguage;
    private readonly CompositeVoiceRegistry _voiceRegistry;
    [IgnoreDataMember]
    private readonly ILogger<TranslateTokenHandler> _logger = LogManager.CreateLogger<TranslateTokenHandler>();
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(TranslateTokenHandler));

    public TranslateTokenHandler(ITranslator translator, ITranslateTargetProvider targetProvider,ITranslationLanguage translationLanguage, CompositeVoiceRegistry voiceRegistry)
    {
        _translator = translator;
        _targetProvider = targetProvider;
        _translationLanguage = translationLanguage;
        _voiceRegistry = voiceRegistry;
    }

    /// <inheritdoc />
    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // Only translate start tokens are claimed; every other token gets -1.
        if(token.InnerToken is TranslateTag.TranslateStartToken startToken)
        {
            return 0x7000_0000;
        }
        return -1;
    }

    /// <inheritdoc />
    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        if (token.InnerToken is TranslateTag.TranslateStartToken translateStartToken)
        {
            var v = translateStartToken.Value;
            // The provider's answer chooses one of three paths. A TranslateTarget supplies its
            // voice directly. Any other target has its voice looked up in the registry by IdValue.
            // A null target leaves the voice alone and sets only the language.
            var roj = _targetProvider.GetTranslateTarget(v);
            if(roj is not null)
            {
                if (roj is TranslateTarget rojt)
                {
                    state.SetIVoice(rojt.Voice);
                    state.LockIVoice(true);

                    // The requested language is mapped through FixToSupportedLanguage before it is
                    // stored, and the return skips the generic-target branch below.
                    var language = _translationLanguage.FixToSupportedLanguage(roj.TranslateToLanguage);
                    state.SetLanguage(language);
                    state.LockLanguage(true);
                    _logger.OnTrace()?.ZLogTraceWithPayload(new { translateTarget = rojt, language = language }, "翻訳内設定更新");
                    return;
                }
                // roj is already known to be non-null here, so this branch takes every target that
                // is not a TranslateTarget.
                if (roj is not null)
                {
                    var iTranslateTarget = roj;
                    var voice = _voiceRegistry.GetIVoice(iTranslateTarget.IdValue);
                    // If the registry has no voice for IdValue, the current voice is neither
                    // changed nor locked, but the language is still set and locked.
                    if (voice is not null)
                    {
                        state.SetIVoice(voice);
                        state.LockIVoice(true);
                    }

                    var language = _translationLanguage.FixToSupportedLanguage(roj.TranslateToLanguage);
                    state.SetLanguage(language);
                    state.LockLanguage(true);
                    _logger.OnTrace()?.ZLogTraceWithPayload(new { translateTarget = iTranslateTarget, language = language }, "翻訳内設定更新");
                }
            }
            else
            {
                // With no target, the language comes straight from the provider and is not passed
                // through FixToSupportedLanguage.
                var language = _targetProvider.GetTranslateToLanguage(v);
                state.SetLanguage(language);
                state.LockLanguage(true);
                _logger.OnTrace()?.ZLogTraceWithPayload(new { language = language }, "翻訳内設定更新");
            }
        }
    }

    /// <inheritdoc />
    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state)
    {
        if (sourceMemory.IsEmpty)
        {
            return sourceMemory.Slice(0, 0);
        }
        // Tracks how deeply translate tags are nested: a start pushes and an end pops, and the
        // range ends at the end tag that brings the depth back to zero. For example, [Start, a,
        // Start, b, End, End, c] gives depths 1,1,2,2,1,0, so the slice covers indices 0 to 5
        // (length 6).
        var stack = new Stack<ReadingToken>();
        for(var i = 0; i < sourceMemory.Length; i++)
        {
            var token = sourceMemory.Span[i];
            // Null entries match no case and are skipped.
            switch (token?.InnerToken)
            {
                case TranslateTag.TranslateStartToken translateStartToke:
                    stack.Push(token);
                    break;
                case TranslateTag.TranslateEndToken translateEndToke:
                    {
                        // An end tag with no open start tag makes Pop throw
                        // InvalidOperationException.
                        stack.Pop();
                        if (stack.Count <= 0)
                        {
                            return sourceMemory.Slice(0, i + 1);
                        }
                        break;
                    }
            }
        }

        // If the tags never balance, the whole input is returned.
        return sourceMemory;
    }

    /// <inheritdoc />
    public async IAsyncEnumerable<RewriteTokenHandlerResult> Handle(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Each call yields exactly one result.
        yield return await HandleCore(source, state, cancellationToken);
    }
    private async ValueTask<RewriteTokenHandlerResult> HandleCore(ReadOnlyMemory<ReadingToken> source, TokenHandlerState state, CancellationToken cancellationToken)
    {
        if (source.IsEmpty)
        {
            return new(source.Slice(0, source.Length), "", state.Clone(), source.Slice(0, source.Length));
        }
        var span = source.Span;
        // Anything other than a translate start token in the first position throws
        // ArgumentException.
        if (span[0].InnerToken is not TranslateTag.TranslateStartToken startToken)
        {
            throw new ArgumentException("", nameof(source));
        }
        var target = startToken.Value;


        var toLang = _targetProvider.GetTranslateToLanguage(target);
        // With no target language, the result covers only the start tag and carries empty text.
        if (toLang is null)
        {
            return new RewriteTokenHandlerResult(source.Slice(0, 1), "", state.Clone(), source.Slice(0, 1));
        }
        else
        {
            // Every start and end tag, including nested ones, is dropped, and the remaining
            // segments are joined; a null segment value becomes an empty string.
            var text = source
                .ToEnumerable()
                .Where(x => x.InnerToken is not TranslateTag.TranslateStartToken)
                .Where(x => x.InnerToken is not TranslateTag.TranslateEndToken)
                .Select(x => x.StringSegment.Value ?? "")
                .JoinString();
            var translatedText = await _translator.Translate(text, toLang,cancellationToken:cancellationToken);
            // The result gets a clone of the state, not the instance that was passed in.
            var newState = state.Clone();

            // The result spans the whole source and carries the translated text, while its last
            // argument is again only the start tag, as in the no-language case.
            return new RewriteTokenHandlerResult(source, translatedText, newState, source.Slice(0, 1));
        }
    }
}
