// Stand-in for the package AvalonEdit (not served here): the text document with offsets, lines and
// an undo stack.
namespace ICSharpCode.AvalonEdit.Document;

/// <summary>
/// The stub's ITextSource offers only Text, while AvalonEdit's interface also has members such as
/// TextLength, GetCharAt and GetText.
/// </summary>
public interface ITextSource
{
    string Text { get; }
}

public sealed class StringTextSource : ITextSource
{
    public StringTextSource(string text)
    {
        Text = text ?? throw new ArgumentNullException(nameof(text));
    }

    public string Text { get; }
}

public interface ISegment
{
    int Offset { get; }
    int Length { get; }
    int EndOffset { get; }
}

/// <summary>
/// A position as 1-based line and column.
/// </summary>
public readonly struct TextLocation(int line, int column)
{
    public int Line { get; } = line;
    public int Column { get; } = column;

    public override string ToString() => $"(Line {Line} Col {Column})";
}

/// <summary>
/// One replacement: RemovalLength characters at Offset were replaced by InsertedText.
/// </summary>
internal sealed class DocumentChangeEventArgs(int offset, int removalLength, string insertedText) : EventArgs
{
    public int Offset { get; } = offset;
    public int RemovalLength { get; } = removalLength;
    public string InsertedText { get; } = insertedText;
}

public sealed class TextDocument
{
    private string _text = "";
    private List<int>? _lineStarts;

    public TextDocument()
    {
        UndoStack = new UndoStack(this);
    }

    public string Text
    {
        get => _text;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            Replace(0, _text.Length, value);
        }
    }

    public int TextLength => _text.Length;

    public UndoStack UndoStack { get; }

    /// <summary>
    /// Raised after every change, once the text holds the new value.
    /// </summary>
    public event EventHandler? TextChanged;

    /// <summary>
    /// Changed is internal here and reached only by the stub's TextArea, whereas AvalonEdit's
    /// TextDocument exposes Changed publicly.
    /// </summary>
    internal event EventHandler<DocumentChangeEventArgs>? Changed;

    public void Insert(int offset, string text)
    {
        Replace(offset, 0, text);
    }

    public void Replace(int offset, int length, ITextSource text)
    {
        ArgumentNullException.ThrowIfNull(text);
        Replace(offset, length, text.Text);
    }

    /// <summary>
    /// This string overload is internal in the stub, so outside code must wrap text in a
    /// StringTextSource. AvalonEdit's TextDocument offers Replace with a string publicly.
    /// </summary>
    internal void Replace(int offset, int length, string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        if (offset < 0 || offset > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(offset), offset, $"0 <= offset <= {_text.Length}");
        if (length < 0 || offset + length > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(length), length, $"0 <= length, offset + length <= {_text.Length}");
        if (length == 0 && text.Length == 0)
            return;

        var removed = _text.Substring(offset, length);
        _text = string.Concat(_text.AsSpan(0, offset), text, _text.AsSpan(offset + length));
        _lineStarts = null;
        UndoStack.Push(offset, removed, text);
        Changed?.Invoke(this, new DocumentChangeEventArgs(offset, length, text));
        TextChanged?.Invoke(this, EventArgs.Empty);
    }

    public TextLocation GetLocation(int offset)
    {
        if (offset < 0 || offset > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(offset), offset, $"0 <= offset <= {_text.Length}");

        var lineStarts = GetLineStarts();
        var line = lineStarts.BinarySearch(offset);
        if (line < 0)
            line = ~line - 1;
        return new TextLocation(line + 1, offset - lineStarts[line] + 1);
    }

    /// <summary>
    /// The offset of a 1-based line and column; a column past the line end gives the line end.
    /// </summary>
    internal int GetOffset(int line, int column)
    {
        var lineStarts = GetLineStarts();
        if (line < 1 || line > lineStarts.Count)
            throw new ArgumentOutOfRangeException(nameof(line), line, $"1 <= line <= {lineStarts.Count}");

        var start = lineStarts[line - 1];
        var end = line < lineStarts.Count ? lineStarts[line] : _text.Length;
        while (end > start && _text[end - 1] is '\r' or '\n')
            end--;
        return Math.Min(start + Math.Max(column, 1) - 1, end);
    }

    /// <summary>
    /// Lines end at "\r\n", "\r" or "\n".
    /// </summary>
    private List<int> GetLineStarts()
    {
        if (_lineStarts is not null)
            return _lineStarts;

        List<int> lineStarts = [0];
        for (var i = 0; i < _text.Length; i++)
        {
            var c = _text[i];
            if (c == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n')
                i++;
            if (c is '\r' or '\n')
                lineStarts.Add(i + 1);
        }

        return _lineStarts = lineStarts;
    }
}
