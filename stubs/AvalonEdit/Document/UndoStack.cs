// Stand-in for the package AvalonEdit (not served here): the document's undo history. The editor
// undoes with Ctrl+Z and redoes with Ctrl+Y.
namespace ICSharpCode.AvalonEdit.Document;

public sealed class UndoStack
{
    private sealed class Change(int offset, string removed, string inserted)
    {
        public int Offset { get; } = offset;
        public string Removed { get; } = removed;
        public string Inserted { get; } = inserted;
    }

    private readonly TextDocument _document;
    private readonly Stack<Change> _undo = new();
    private readonly Stack<Change> _redo = new();
    private bool _applying;

    /// <summary>
    /// The change on top of the undo stack when the file was marked as original (null: the empty
    /// stack); a change never pushed once that state can no longer be reached.
    /// </summary>
    private Change? _original;

    internal UndoStack(TextDocument document)
    {
        _document = document;
    }

    internal bool IsOriginalFile => ReferenceEquals(_undo.Count == 0 ? null : _undo.Peek(), _original);

    public void ClearAll()
    {
        _original = IsOriginalFile ? null : new Change(-1, "", "");
        _undo.Clear();
        _redo.Clear();
    }

    public void MarkAsOriginalFile()
    {
        _original = _undo.Count == 0 ? null : _undo.Peek();
    }

    internal void Push(int offset, string removed, string inserted)
    {
        if (_applying)
            return;

        _redo.Clear();
        _undo.Push(new Change(offset, removed, inserted));
    }

    internal bool Undo()
    {
        if (!_undo.TryPop(out var change))
            return false;

        Apply(change.Offset, change.Inserted.Length, change.Removed);
        _redo.Push(change);
        return true;
    }

    internal bool Redo()
    {
        if (!_redo.TryPop(out var change))
            return false;

        Apply(change.Offset, change.Removed.Length, change.Inserted);
        _undo.Push(change);
        return true;
    }

    private void Apply(int offset, int length, string text)
    {
        _applying = true;
        try
        {
            _document.Replace(offset, length, text);
        }
        finally
        {
            _applying = false;
        }
    }
}
