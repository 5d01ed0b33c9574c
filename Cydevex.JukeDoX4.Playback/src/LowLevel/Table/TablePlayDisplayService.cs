/*
 * Drives highlighting of a table document during playback. A reading unit that is a
 * CellReadingUnit has its 2D cell position highlighted through the table document context, and any
 * other kind of unit is ignored. ResetHighlight clears the highlight through the same context.
 */
using Cydevex.Documents.Editor;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table;

public sealed class TablePlayDisplayService : IPlayDisplayService
{
    private readonly ITableDocumentContext _service;
    private readonly PlayParameter         _parameter;

    public TablePlayDisplayService(ITableDocumentContext service, PlayParameter parameter)
    {
        _service = service;
        _parameter = parameter;
    }


    public void SetHighlight(IReadingUnit readingUnit)
    {
        if (readingUnit is CellReadingUnit unit)
        {
            _service.SetHighlight(unit.Position2D);
        }
    }

    public void ResetHighlight()
    {
        _service.ResetHighlight();
    }
}
