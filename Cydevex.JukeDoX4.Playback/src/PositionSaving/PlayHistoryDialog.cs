/*
 * Opens the play-history view through the Prism dialog service.
 */
using Cydevex.Extensions;
using Cydevex.JukeDoX.Playback;
using Prism.Services.Dialogs;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

public sealed class PlayHistoryDialog : IPlayHistoryDialog
{
    private readonly IDialogService _dialogService;

    public PlayHistoryDialog(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public void ShowDialog()
    {
        // Show is non-modal, returning at once with no parameters or callback.
        _dialogService.Show(nameof(PlayHistory));
    }
}
