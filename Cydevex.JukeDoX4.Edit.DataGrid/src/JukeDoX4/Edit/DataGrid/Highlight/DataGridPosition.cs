/*
 * Raises MoveRequested with the requested position wrapped in event arguments. The position
 * behavior subscribes once per grid to select and scroll to that cell.
 */
using System;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

public sealed class DataGridPosition
{
    public event EventHandler<EventArgs<Position2D>>? MoveRequested;

    public void RequestMove(Position2D position)
    {
        OnMoveRequested(position);
    }

    private void OnMoveRequested(Position2D e)
    {
        MoveRequested?.Invoke(this, new EventArgs<Position2D>(e));
    }
}
