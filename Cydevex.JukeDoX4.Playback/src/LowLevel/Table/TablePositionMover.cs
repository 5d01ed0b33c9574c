/*
 * Brings the table being read into view during playback, controlled by two PlayParameter flags
 * that are read on each call. With AutoSelectToReading set, the file list item is selected and
 * then the table chapter. TryMoveTo also scrolls to the current cell when ScrollToReading is set.
 */
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Editor;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table;

public sealed class TablePositionMover : IPositionMover
{
    private readonly FileListItem      _fileListItem;
    private readonly TableChapter      _table;
    private readonly PlayParameter     _parameter;
    private readonly FileListSelector  _fileListSelector;
    private readonly ITableDocumentContext _tableDocumentContext;


    public TablePositionMover(FileListItem      fileListItem,
                              TableChapter      table,
                              PlayParameter     parameter,
                              FileListSelector  fileListSelector,
                              ITableDocumentContext tableDocumentContext)
    {
        _fileListItem = fileListItem;
        _table = table;
        _parameter = parameter;
        _fileListSelector = fileListSelector;
        _tableDocumentContext = tableDocumentContext;
    }


    /// <summary>
    /// Only selects and never scrolls, unlike TryMoveTo.
    /// </summary>
    public void TryMove()
    {
        if (_parameter.AutoSelectToReading)
        {
            _fileListSelector.Select(_fileListItem);
            _tableDocumentContext.TrySelect(_table);
        }
    }

    public void TryMoveTo(IReadingUnit readingUnit)
    {
        if (_parameter.AutoSelectToReading)
        {
            _fileListSelector.Select(_fileListItem);
            _tableDocumentContext.TrySelect(_table);
        }

        // Scrolling does not depend on selection: with ScrollToReading set and AutoSelectToReading
        // cleared, the view still moves to the cell.
        if (!_parameter.ScrollToReading)
        {
            return;
        }

        // Units that are not cells leave the view where it is, even when scrolling is enabled.
        if (readingUnit is CellReadingUnit unit)
        {
            _tableDocumentContext.MoveTo(unit.Position2D);
        }
    }
}
