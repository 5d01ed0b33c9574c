/*
 * Switches the reading voice and language when a translate start tag is read. UpdateState checks
 * whether the token wraps a TranslateTag start token; if so, the tag's value picks a voice from
 * the composite registry and a target language. Both are written to the shared handler state and
 * locked. Other tokens leave the state unchanged.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Translators;
using Cydevex.Translators.Tags;
using Cydevex.Voices;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback
{

    public sealed class TranslateVoiceHandler : ITokenHandler
    {
        private readonly CompositeVoiceRegistry _voiceRegistry;
        private readonly ITranslationLanguage _translator;
        private readonly ITranslateTargetProvider _targetProvider;

        public TranslateVoiceHandler(CompositeVoiceRegistry voiceRegistry, ITranslationLanguage translator, ITranslateTargetProvider targetProvider)
        {
            _voiceRegistry = voiceRegistry;
            _translator = translator;
            _targetProvider = targetProvider;
        }

        public int GetPriority(ReadingToken token, TokenHandlerState state)
        {
            return -1;
        }

        public void UpdateState(ReadingToken token, TokenHandlerState state)
        {
            if (token.InnerToken is TranslateTag.TranslateStartToken startToken)
            {
                var voice = GetVoice(startToken.Value);
                var lang = GetTranslateTo(startToken.Value);
                // Both values are set and then locked even when a lookup returned null.
                state.SetIVoice(voice);
                state.SetLanguage(lang);
                state.LockIVoice(true);
                state.LockLanguage(true);
            }
        }

        public ReadOnlyMemory<ReadingToken> GetRange(ReadOnlyMemory<ReadingToken> sourceMemory, TokenHandlerState state)
        {
            // Only the first token is taken; an empty sourceMemory makes Slice throw
            // ArgumentOutOfRangeException.
            return sourceMemory.Slice(0, 1);
        }

        private IVoice GetVoice(string? value)
        {
            if (_voiceRegistry.GetIVoice(value) is { } voice)
            {
                return voice;
            }
            return null;
        }

        private LanguageTag GetTranslateTo(string? value)
        {
            // The target provider wins; the translator is asked only when the provider returns
            // null, so the result can still be null.
            return _targetProvider.GetTranslateToLanguage(value)
                ?? _translator.GetTranslateLanguageTo(value);
        }
    }
}
