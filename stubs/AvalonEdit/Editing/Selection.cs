// Stand-in for the package AvalonEdit (not served here): a simple (single range) selection.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing;

public sealed class SelectionSegment(int startOffset, int endOffset) : ISegment
{
    public int Offset { get; } = startOffset;
    public int Length => EndOffset - Offset;
    public int EndOffset { get; } = endOffset;
}

/// <summary>
/// The range from StartOffset (the anchor) to EndOffset (where the caret goes); empty when the two
/// are equal.
/// </summary>
public sealed class Selection
{
    private Selection(int startOffset, int endOffset)
    {
        StartOffset = startOffset;
        EndOffset = endOffset;
    }

    public static Selection Create(TextArea textArea, int startOffset, int endOffset)
    {
        ArgumentNullException.ThrowIfNull(textArea);
        return new Selection(startOffset, endOffset);
    }

    internal int StartOffset { get; }

    internal int EndOffset { get; }

    public bool IsEmpty => StartOffset == EndOffset;

    public int Length => Math.Abs(EndOffset - StartOffset);

    /// <summary>
    /// Null for an empty selection.
    /// </summary>
    public ISegment? SurroundingSegment => IsEmpty ? null : new SelectionSegment(Math.Min(StartOffset, EndOffset), Math.Max(StartOffset, EndOffset));

    public IEnumerable<SelectionSegment> Segments => IsEmpty ? [] : [new SelectionSegment(Math.Min(StartOffset, EndOffset), Math.Max(StartOffset, EndOffset))];

    /// <summary>
    /// This editor has no virtual space past the line ends.
    /// </summary>
    public bool EnableVirtualSpace => false;

    internal bool SameRange(int startOffset, int endOffset) =>
        Math.Min(StartOffset, EndOffset) == Math.Min(startOffset, endOffset) && Math.Max(StartOffset, EndOffset) == Math.Max(startOffset, endOffset);
}
