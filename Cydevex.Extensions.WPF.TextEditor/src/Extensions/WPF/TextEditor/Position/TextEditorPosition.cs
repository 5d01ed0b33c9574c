/*
 * Relays move requests: RequestMove raises MoveRequested with the segment, and does nothing when
 * no handler is attached.
 */
using System;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.WPF.TextEditor.Position;

public sealed class TextEditorPosition
{
    public event EventHandler<EventArgs<StringSegment>>? MoveRequested;

    public void RequestMove(StringSegment stringSegment)
    {
        OnMoveRequested(stringSegment);
    }

    private void OnMoveRequested(StringSegment e)
    {
        MoveRequested?.Invoke(this, new EventArgs<StringSegment>(e));
    }
}
