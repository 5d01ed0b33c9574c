// Stand-in for the package AvalonEdit (not served here): the editing area. A WPF TextBox inside the
// TextView does the typing, caret and selection; the TextArea keeps it and the TextDocument in step.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing;

public class TextArea : Control
{
    public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
        nameof(Document), typeof(TextDocument), typeof(TextArea), new FrameworkPropertyMetadata(null, OnDocumentChanged));

    public static readonly DependencyProperty SelectionBorderProperty = DependencyProperty.Register(
        nameof(SelectionBorder), typeof(Pen), typeof(TextArea), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty SelectionCornerRadiusProperty = DependencyProperty.Register(
        nameof(SelectionCornerRadius), typeof(double), typeof(TextArea), new FrameworkPropertyMetadata(3.0));

    private readonly TextBox _textBox;
    private Selection _selection;
    private int _anchor;

    /// <summary>
    /// Set while this class changes the TextBox, so its own TextBox events are not read back.
    /// </summary>
    private bool _updatingView;

    /// <summary>
    /// Set while a TextBox edit is copied into the document, so it is not copied back.
    /// </summary>
    private bool _updatingDocument;

    public TextArea()
    {
        Focusable = false;
        TextView = new TextView();
        AddVisualChild(TextView);
        _textBox = TextView.TextBox;
        Caret = new Caret(this);
        _selection = Selection.Create(this, 0, 0);

        _textBox.TextChanged += TextBoxOnTextChanged;
        _textBox.SelectionChanged += TextBoxOnSelectionChanged;
        PreviewKeyDown += OnPreviewKeyDown;
    }

    public TextDocument? Document
    {
        get => (TextDocument?)GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    public TextView TextView { get; }

    public Caret Caret { get; }

    /// <summary>
    /// Setting a selection shows it in the view with the caret at its end.
    /// </summary>
    public Selection Selection
    {
        get => _selection;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            if (value.IsEmpty)
                Select(Caret.Offset, Caret.Offset);
            else
                Select(Math.Min(value.StartOffset, value.EndOffset), Math.Max(value.StartOffset, value.EndOffset), value);
        }
    }

    public Pen? SelectionBorder
    {
        get => (Pen?)GetValue(SelectionBorderProperty);
        set => SetValue(SelectionBorderProperty, value);
    }

    public double SelectionCornerRadius
    {
        get => (double)GetValue(SelectionCornerRadiusProperty);
        set => SetValue(SelectionCornerRadiusProperty, value);
    }

    public event EventHandler? SelectionChanged;

    public void ClearSelection()
    {
        Select(Caret.Offset, Caret.Offset);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => index == 0 ? TextView : throw new ArgumentOutOfRangeException(nameof(index));

    protected override Size MeasureOverride(Size constraint)
    {
        TextView.Measure(constraint);
        return TextView.DesiredSize;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        TextView.Arrange(new Rect(arrangeBounds));
        return arrangeBounds;
    }

    /// <summary>
    /// Moves the view's selection and caret. An anchor after the caret is shown from caret to
    /// anchor, with the caret at the end, as the TextBox places it.
    /// </summary>
    internal void Select(int anchor, int caret, Selection? selection = null)
    {
        var length = Document?.TextLength ?? 0;
        anchor = Math.Clamp(anchor, 0, length);
        caret = Math.Clamp(caret, 0, length);
        var start = Math.Min(anchor, caret);
        var end = Math.Max(anchor, caret);

        _updatingView = true;
        try
        {
            _textBox.Select(start, end - start);
        }
        finally
        {
            _updatingView = false;
        }

        UpdateState(start, end, selection);
    }

    internal void ScrollToOffset(int offset)
    {
        var line = _textBox.GetLineIndexFromCharacterIndex(Math.Clamp(offset, 0, _textBox.Text.Length));
        if (line >= 0)
            _textBox.ScrollToLine(line);
    }

    private void UpdateState(int anchor, int caret, Selection? selection = null)
    {
        _anchor = anchor;
        var changed = !_selection.SameRange(anchor, caret) && !(_selection.IsEmpty && anchor == caret);
        if (changed || selection is not null)
            _selection = selection ?? Selection.Create(this, anchor, caret);

        Caret.Update(caret);
        if (changed)
            SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Finds which end of the TextBox selection moved, to keep the anchor where the user began.
    /// </summary>
    private void TextBoxOnSelectionChanged(object sender, RoutedEventArgs e)
    {
        if (_updatingView)
            return;

        var start = _textBox.SelectionStart;
        var end = start + _textBox.SelectionLength;
        if (start == end)
            UpdateState(start, start);
        else if (start == _anchor)
            UpdateState(start, end);
        else if (end == _anchor)
            UpdateState(end, start);
        else
            UpdateState(start, end);
    }

    /// <summary>
    /// Copies a TextBox edit into the document as one replacement of the part that differs.
    /// </summary>
    private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (_updatingView || Document is not { } document)
            return;

        var oldText = document.Text;
        var newText = _textBox.Text;
        var prefix = 0;
        var max = Math.Min(oldText.Length, newText.Length);
        while (prefix < max && oldText[prefix] == newText[prefix])
            prefix++;
        var suffix = 0;
        while (suffix < max - prefix && oldText[oldText.Length - 1 - suffix] == newText[newText.Length - 1 - suffix])
            suffix++;

        _updatingDocument = true;
        try
        {
            document.Replace(prefix, oldText.Length - prefix - suffix, newText.Substring(prefix, newText.Length - prefix - suffix));
        }
        finally
        {
            _updatingDocument = false;
        }
    }

    /// <summary>
    /// Copies a document change made in code into the TextBox. A position before the change stays,
    /// one inside the removed text goes to the change's start, and one at the change's end (or at
    /// the offset of a pure insertion) moves behind the inserted text.
    /// </summary>
    private void DocumentOnChanged(object? sender, DocumentChangeEventArgs e)
    {
        if (_updatingDocument)
            return;

        var anchor = Map(_anchor);
        var caret = Map(Caret.Offset);
        _updatingView = true;
        try
        {
            _textBox.Select(e.Offset, e.RemovalLength);
            _textBox.SelectedText = e.InsertedText;
        }
        finally
        {
            _updatingView = false;
        }

        Select(anchor, caret);

        int Map(int offset)
        {
            if (offset < e.Offset)
                return offset;
            if (offset < e.Offset + e.RemovalLength || (offset == e.Offset && e.RemovalLength > 0))
                return e.Offset;
            return offset + e.InsertedText.Length - e.RemovalLength;
        }
    }

    private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var textArea = (TextArea)d;
        if (e.OldValue is TextDocument oldDocument)
            oldDocument.Changed -= textArea.DocumentOnChanged;

        var newDocument = e.NewValue as TextDocument;
        textArea._updatingView = true;
        try
        {
            textArea._textBox.Text = newDocument?.Text ?? "";
        }
        finally
        {
            textArea._updatingView = false;
        }

        if (newDocument is not null)
            newDocument.Changed += textArea.DocumentOnChanged;
        textArea.Select(0, 0);
    }

    /// <summary>
    /// Undo and redo of the text go through the document's UndoStack, not the TextBox.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (Document is not { } document || !_textBox.IsKeyboardFocused || Keyboard.Modifiers != ModifierKeys.Control)
            return;

        if (e.Key == Key.Z)
        {
            document.UndoStack.Undo();
            e.Handled = true;
        }
        else if (e.Key == Key.Y)
        {
            document.UndoStack.Redo();
            e.Handled = true;
        }
    }
}
