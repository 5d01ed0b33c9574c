/*
 * Event data holding the grid position, as row and column indices, that a highlight request
 * targets. It is created by DataGridHighlight and read by the highlight behavior.
 */
using System;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

public sealed class DataGridHighlightEventArgs : EventArgs
{
    public DataGridHighlightEventArgs(Position2D position2D)
    {
        Position2D = position2D;
    }

    public Position2D Position2D { get; init; }

    public void Deconstruct(out Position2D position2D)
    {
        position2D = Position2D;
    }
}
