// Stand-in for the package AvalonEdit (not served here): the text editor control, a TextArea
// over a TextDocument.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit;

public class TextEditor : Control
{
    public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
        nameof(Document), typeof(TextDocument), typeof(TextEditor),
        new FrameworkPropertyMetadata(null, (d, e) => ((TextEditor)d).TextArea.Document = (TextDocument?)e.NewValue));

    public TextEditor()
    {
        Focusable = false;
        TextArea = new TextArea();
        // The text area is a direct visual child here, while AvalonEdit's TextEditor places it in
        // a ScrollViewer through its control template.
        AddVisualChild(TextArea);
        var textBox = TextArea.TextView.TextBox;
        textBox.SetBinding(ForegroundProperty, new Binding(nameof(Foreground)) { Source = this });
        SetCurrentValue(DocumentProperty, new TextDocument());
    }

    public TextArea TextArea { get; }

    public TextDocument? Document
    {
        get => (TextDocument?)GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    /// <summary>
    /// Read-only here, while AvalonEdit's Text can also be set, which replaces the document text.
    /// </summary>
    public string Text => Document?.Text ?? "";

    public int CaretOffset
    {
        get => TextArea.Caret.Offset;
        set => TextArea.Caret.Offset = value;
    }

    public int SelectionStart => TextArea.Selection.SurroundingSegment?.Offset ?? TextArea.Caret.Offset;

    public int SelectionLength => TextArea.Selection.SurroundingSegment?.Length ?? 0;

    /// <summary>
    /// Setting replaces the selection (or inserts at the caret) and keeps the inserted text
    /// selected.
    /// </summary>
    public string SelectedText
    {
        get => TextArea.Selection.SurroundingSegment is { } segment && Document is { } document
            ? document.Text.Substring(segment.Offset, segment.Length)
            : "";
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            if (Document is not { } document)
                return;

            var offset = SelectionStart;
            document.Replace(offset, SelectionLength, value);
            TextArea.Selection = Selection.Create(TextArea, offset, offset + value.Length);
        }
    }

    /// <summary>
    /// Scrolls the 1-based line and column into view.
    /// </summary>
    public void ScrollTo(int line, int column)
    {
        if (Document is { } document)
            TextArea.ScrollToOffset(document.GetOffset(line, column));
    }

    public void ScrollToHorizontalOffset(double offset)
    {
        TextArea.TextView.TextBox.ScrollToHorizontalOffset(offset);
    }

    public void ScrollToVerticalOffset(double offset)
    {
        TextArea.TextView.TextBox.ScrollToVerticalOffset(offset);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => index == 0 ? TextArea : throw new ArgumentOutOfRangeException(nameof(index));

    protected override Size MeasureOverride(Size constraint)
    {
        TextArea.Measure(constraint);
        return TextArea.DesiredSize;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        TextArea.Arrange(new Rect(arrangeBounds));
        return arrangeBounds;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
    }
}
