// Stand-in for the package AvalonEdit (not served here): the view that shows the text and the
// layers above and below it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Rendering;

public enum KnownLayer
{
    Background,
    Selection,
    Text,
    Caret,
}

public enum LayerInsertionPosition
{
    Below,
    Replace,
    Above,
}

/// <summary>
/// Layers are drawn in list order over the full view. The text layer is a TextBox with a clear
/// background, so layers below it (background, selection) show through behind the text.
/// </summary>
public class TextView : FrameworkElement
{
    private readonly List<(KnownLayer? Known, UIElement? Element)> _layers;
    private readonly VisualCollection _visuals;

    internal TextView()
    {
        TextBox = new TextBox
        {
            AcceptsReturn = true,
            AcceptsTab = true,
            IsUndoEnabled = false,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };
        _layers = [(KnownLayer.Background, null), (KnownLayer.Selection, null), (KnownLayer.Text, TextBox), (KnownLayer.Caret, null)];
        _visuals = new VisualCollection(this) { TextBox };

        TextBox.TextChanged += (_, _) => VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        TextBox.SizeChanged += (_, _) => VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        TextBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((_, _) => ScrollOffsetChanged?.Invoke(this, EventArgs.Empty)));
    }

    internal TextBox TextBox { get; }

    /// <summary>
    /// Raised when the text or the size of the view changes, so drawn positions may have moved.
    /// </summary>
    public event EventHandler? VisualLinesChanged;

    public event EventHandler? ScrollOffsetChanged;

    public void InsertLayer(UIElement layer, KnownLayer referencedLayer, LayerInsertionPosition position)
    {
        ArgumentNullException.ThrowIfNull(layer);
        var index = _layers.FindIndex(l => l.Known == referencedLayer);
        if (position == LayerInsertionPosition.Replace)
        {
            if (_layers[index].Element is { } old)
                _visuals.Remove(old);
            _layers[index] = (referencedLayer, layer);
        }
        else
        {
            if (position == LayerInsertionPosition.Above)
                index++;
            _layers.Insert(index, (null, layer));
        }

        _visuals.Insert(_layers.Take(index).Count(l => l.Element is not null), layer);
        InvalidateMeasure();
    }

    /// <summary>
    /// Redraws every layer drawn apart from the text.
    /// </summary>
    public void InvalidateLayer(KnownLayer knownLayer)
    {
        foreach (var (_, element) in _layers)
        {
            if (element is not null && element != TextBox)
                element.InvalidateVisual();
        }
    }

    protected override int VisualChildrenCount => _visuals.Count;

    protected override Visual GetVisualChild(int index) => _visuals[index];

    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (UIElement element in _visuals)
            element.Measure(availableSize);
        return TextBox.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (UIElement element in _visuals)
            element.Arrange(new Rect(finalSize));
        return finalSize;
    }

    /// <summary>
    /// One rectangle per shown line that the range [start, end) touches, in view coordinates.
    /// Line breaks are not drawn unless the range goes past the line end and extendToFullWidth
    /// is set; then the rectangle runs to the right edge of the view.
    /// </summary>
    internal IEnumerable<Rect> GetRects(int start, int end, bool extendToFullWidth)
    {
        var text = TextBox.Text;
        end = Math.Min(end, text.Length);
        if (start < 0 || start >= end)
            yield break;

        var firstLine = TextBox.GetLineIndexFromCharacterIndex(start);
        var lastLine = TextBox.GetLineIndexFromCharacterIndex(end - 1);
        if (firstLine < 0 || lastLine < 0)
            yield break;

        for (var line = firstLine; line <= lastLine; line++)
        {
            var lineStart = TextBox.GetCharacterIndexFromLineIndex(line);
            var lineEnd = lineStart + TextBox.GetLineLength(line);
            var textEnd = lineEnd;
            while (textEnd > lineStart && text[textEnd - 1] is '\r' or '\n')
                textEnd--;

            var from = Math.Max(start, lineStart);
            var to = Math.Min(end, textEnd);
            var left = TextBox.GetRectFromCharacterIndex(from);
            if (left.IsEmpty)
                continue;

            var right = to > from ? TextBox.GetRectFromCharacterIndex(to - 1, true).Right : left.Left;
            if (extendToFullWidth && end > textEnd && lineEnd > textEnd)
                right = Math.Max(right, ActualWidth);
            if (right > left.Left)
                yield return new Rect(left.Left, left.Top, right - left.Left, left.Height);
        }
    }
}
