/*
 * Handles translate tags during voice playback. A start tag gets a fixed priority, and it switches
 * the reading state to the translation target's voice and language and locks them. GetRange cuts
 * the token run from the opening tag to its matching closing tag. Handle then joins the plain text
 * inside, translates it into the tag's target language and returns it as one rewrite result with a
 * cloned state. The target provider, translator, language fixer and voice registry come in through
 * the constructor and are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text.Tags;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators;
using Cydevex.Translators.Tags;
using Cydevex.Voices;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback;

[Logging("StaticLogger", "_logger")]
public sealed class TranslateTokenHandler : IRewriteTokenHandler
{
    [IgnoreDataMember]
    static readonly ILogger StaticLogger
        = LogManager.CreateLogger(nameof(TranslateTokenHandler));

    readonly ITranslator _translator;
    readonly ITranslateTargetProvider _targetProvider;
    readonly ITranslationLanguage _translationLanguage;
    readonly CompositeVoiceRegistry _voiceRegistry;
    
    [IgnoreDataMember]
    readonly ILogger<TranslateTokenHandler> _logger
        = LogManager.CreateLogger<TranslateTokenHandler>();

    public TranslateTokenHandler(
        ITranslator translator,
        ITranslateTargetProvider targetProvider,
        ITranslationLanguage translationLanguage,
        CompositeVoiceRegistry voiceRegistry)
    {
        _translator = translator;
        _targetProvider = targetProvider;
        _translationLanguage = translationLanguage;
        _voiceRegistry = voiceRegistry;
    }

    public int GetPriority(ReadingToken token, TokenHandlerState state)
    {
        // A translate start token gets a fixed high priority, and every other token gets -1.
        if (token.InnerToken is TranslateTag.TranslateStartToken)
            return 1879048192;
        
        return -1;
    }

    public void UpdateState(ReadingToken token, TokenHandlerState state)
    {
        // Only a start tag changes state, and its tag values select the translation target.
        if (token.InnerToken is not TranslateTag.TranslateStartToken tagToken)
            return;

        var tags = tagToken.Value;
        var translateTarget = _targetProvider.GetTranslateTarget(tags);
        if (translateTarget is not null)
        {
            // A TranslateTarget carries its own voice, so both voice and language are set and
            // locked, with the language first mapped to one the translation language supports.
            if (translateTarget is TranslateTarget trl)
            {
                state.SetIVoice(trl.Voice);
                state.LockIVoice();
                var translateLanguage = _translationLanguage.FixToSupportedLanguage(translateTarget.TranslateToLanguage);
                state.SetLanguage(translateLanguage);
                state.LockLanguage();
                _logger.OnTrace()?.ZLogTrace($"翻訳内設定更新",
                                             new { Target = trl, Language = translateLanguage });
            }
            else if (translateTarget is { } t)
            {
                // For other targets the voice is looked up by IdValue. When the registry has none,
                // the current voice stays unlocked and only the language is set and locked.
                if (_voiceRegistry.GetIVoice(t.IdValue) is { } voice)
                {
                    state.SetIVoice(voice);
                    state.LockIVoice();
                }
                
                var translateLanguage = _translationLanguage.FixToSupportedLanguage(translateTarget.TranslateToLanguage);
                state.SetLanguage(translateLanguage);
                state.LockLanguage();
                _logger.OnTrace()?.ZLogTrace($"翻訳内設定更新",
                                             new { Target = t, Language = translateLanguage });
            }
            return;
        }


        // With no target, only the language taken from the tags is set and locked, and the voice
        // is left as it is.
        var translateToLanguage = _targetProvider.GetTranslateToLanguage(tags);
        state.SetLanguage(translateToLanguage);
        state.LockLanguage();
        
        _logger.OnTrace()?.ZLogTrace($"翻訳内設定更新",
                                     new { Language = translateToLanguage });
    }

    public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state)
    {
        if (sourceMemory.IsEmpty)
        {
            return sourceMemory.Slice(0, 0);
        }

        // The stack tracks nesting depth so that a range ends at the end tag matching the first
        // start tag, not at an inner one. For [Start, a, Start, b, End, c, End, d], depth goes 1,
        // 2, 1, 0, and the slice stops at index 6, giving seven tokens and leaving d.
        var stack = new Stack<ReadingToken>();
        var span = sourceMemory.Span;
        
        for (int i = 0; i < sourceMemory.Length; i++)
        {
            var token = span[i];
            switch (token?.InnerToken)
            {
                case TranslateTag.TranslateStartToken:
                    stack.Push(token);
                    break;
                case TranslateTag.TranslateEndToken:
                {
                    stack.Pop();
                    if (stack.Count <= 0)
                    {
                        return sourceMemory.Slice(0, i + 1);
                    }

                    break;
                }
            }
        }

        // When no matching end tag is found, the whole input is the range.
        return sourceMemory;
    }
    
    public async IAsyncEnumerable<RewriteTokenHandlerResult> Handle(
        ReadOnlyMemory<ReadingToken> source, 
        TokenHandlerState state,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Exactly one result is yielded per range.
        yield return await HandleCore(source, state, cancellationToken);
    }
    
    async ValueTask<RewriteTokenHandlerResult> HandleCore(ReadOnlyMemory<ReadingToken> source,
        TokenHandlerState state, CancellationToken cancellationToken)
    {
        if (source.IsEmpty)
        {
            // An empty range gives an empty result with empty text and a cloned state.
            return new RewriteTokenHandlerResult(source[..^0], "", state.Clone(), source[..^0]);
        }

        var firstSpan = source.Span;
        // The range must begin with a start tag, as GetRange produces, and anything else throws.
        if (firstSpan[0].InnerToken is not TranslateTag.TranslateStartToken tagToken)
        {
            throw new ArgumentException("", nameof(source));
        }

        var tags = tagToken.Value;
        var translateToLanguage = _targetProvider.GetTranslateToLanguage(tags);

        // The inner text joins every non-tag token, so nested start and end tags are dropped too,
        // and null segments add nothing.
        var text = source
            .ToEnumerable()
            .Where(x => x.InnerToken is not TranslateTag.TranslateStartToken)
            .Where(x => x.InnerToken is not TranslateTag.TranslateEndToken)
            .Select(x => x.StringSegment.Value ?? "")
            .JoinString();

        if (translateToLanguage is null)
        {
            // Without a target language, the translate tags are dropped and the passage is read
            // as it is, in the state outside the tags.
            return new RewriteTokenHandlerResult(source, text, state.Clone(), source[..0]);
        }
        
        // Translation is awaited with the caller's cancellation token, and the translated text
        // replaces the whole range. The last argument covers the first token, the start tag, where
        // the untranslated case passes an empty slice.
        var translate = await _translator.Translate(text, translateToLanguage, cancellationToken: cancellationToken);
       
        return new RewriteTokenHandlerResult(source, translate, state.Clone(), source[..1]);
    }
}
