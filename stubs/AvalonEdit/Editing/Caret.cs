// Stand-in for the package AvalonEdit (not served here): the caret of a text area.
namespace ICSharpCode.AvalonEdit.Editing;

public sealed class Caret
{
    private readonly TextArea _textArea;
    private int _offset;

    internal Caret(TextArea textArea)
    {
        _textArea = textArea;
    }

    /// <summary>
    /// Setting the offset moves the caret there and leaves no selection.
    /// </summary>
    public int Offset
    {
        get => _offset;
        set => _textArea.Select(value, value);
    }

    public event EventHandler? PositionChanged;

    internal void Update(int offset)
    {
        if (_offset == offset)
            return;

        _offset = offset;
        PositionChanged?.Invoke(this, EventArgs.Empty);
    }
}
