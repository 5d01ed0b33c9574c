/*
 * Turns method calls into events: SetHighlight raises Highlight with the given position, and
 * ResetHighlight raises Reset with empty arguments. Nothing is stored, so a subscriber added later
 * misses earlier calls.
 */
using System;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

public sealed class DataGridHighlight
{
    public event EventHandler<DataGridHighlightEventArgs>? Highlight;

    public event EventHandler<EventArgs>? Reset;

    public void SetHighlight(Position2D position2D)
    {
        OnHighlight(new DataGridHighlightEventArgs(position2D));
    }
    
    public void ResetHighlight()
    {
        OnReset();
    }

    private void OnHighlight(DataGridHighlightEventArgs e)
    {
        Highlight?.Invoke(this, e);
    }
    
    private void OnReset()
    {
        Reset?.Invoke(this, EventArgs.Empty);
    }
}
