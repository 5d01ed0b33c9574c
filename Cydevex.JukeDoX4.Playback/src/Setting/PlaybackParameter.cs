/*
 * Holds a default language taken from a file-list item and sets it on a token handler state when
 * it is present.
 */
using Cydevex.Extensions.Languages;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Playback.Setting;

public sealed record PlaybackParameter(LanguageTag DefaultLanguage)
{
    /// <summary>
    /// The item's Language must already be set, because the null-forgiving operator only silences
    /// the compiler and does not check it.
    /// </summary>
    public static PlaybackParameter FromFile(
        FileListItem fileListItem)
        => new(fileListItem.Language!.Value);

    public void Apply(TokenHandlerState state)
    {
        if (DefaultLanguage is not null)
            state.SetLanguage(DefaultLanguage);
    }
}
