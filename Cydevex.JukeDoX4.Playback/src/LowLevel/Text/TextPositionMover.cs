/*
 * Moves the editor to the chapter being read. Two play parameters control this: auto-select picks
 * the file list entry and then tries to select the chapter, and scroll moves the document view to
 * the reading unit's first original token. Each part runs only when its own flag is set.
 */
using System.Linq;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Editor;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public sealed class TextPositionMover : IPositionMover
{
    private readonly FileListItem _fileListItem;
    private readonly TextChapter _chapter;
    private readonly PlayParameter _parameter;
    private readonly FileListSelector _fileListSelector;
    private readonly ITextDocumentContext _textDocumentContext;

    public TextPositionMover(FileListItem fileListItem, TextChapter chapter,
        PlayParameter parameter,
        FileListSelector fileListSelector, ITextDocumentContext textDocumentContext)
    {
        _fileListItem = fileListItem;
        _chapter = chapter;
        _parameter = parameter;
        _fileListSelector = fileListSelector;
        _textDocumentContext = textDocumentContext;
    }

    /// <summary>
    /// This method only selects. Unlike TryMoveTo, it never scrolls, because no reading unit is
    /// given.
    /// </summary>
    public void TryMove() {
        if (_parameter.AutoSelectToReading) {
            _fileListSelector.Select(_fileListItem);
            _textDocumentContext.TrySelect(_chapter);
        }
    }

    public void TryMoveTo(IReadingUnit readingUnit) {
        if (_parameter.AutoSelectToReading) {
            _fileListSelector.Select(_fileListItem);
            _textDocumentContext.TrySelect(_chapter);
        }
        if (_parameter.ScrollToReading) {
            // Scrolling needs a text unit with at least one original token. Otherwise the view
            // stays where it is.
            if (readingUnit is TextReadingUnit unit) {
                var value = unit.HighlightTokens.FirstOrDefault();
                if (value is not null) {
                    _textDocumentContext.MoveTo(value.StringSegment);
                }
            }
        }
    }
}
