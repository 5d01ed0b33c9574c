/*
 * Wraps a voice as a translation target, exposing its display name, id text and language as the
 * target's values.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Translators.Tags;
using Cydevex.Voices;

namespace Cydevex.JukeDoX4.Translation.Azure.Playback;

public sealed record TranslateTarget(IVoice Voice) : ITranslateTarget
{
    public string DisplayValue => Voice.DisplayName;
    public string IdValue => Voice.IdText;
    public LanguageTag TranslateToLanguage => Voice.Language;
}
