// Stand-in for the package AvalonEdit (not served here): builds the geometry behind text segments.
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering;

public sealed class BackgroundGeometryBuilder
{
    private readonly List<Rect> _rects = [];

    public bool AlignToWholePixels { get; set; }

    public double BorderThickness { get; set; }

    public bool ExtendToFullWidthAtLineEnd { get; set; }

    public double CornerRadius { get; set; }

    public void AddSegment(TextView textView, ISegment segment)
    {
        ArgumentNullException.ThrowIfNull(textView);
        ArgumentNullException.ThrowIfNull(segment);
        foreach (var rect in textView.GetRects(segment.Offset, segment.EndOffset, ExtendToFullWidthAtLineEnd))
            _rects.Add(AlignToWholePixels ? Align(rect) : rect);
    }

    /// <summary>
    /// Null when no segment showed anything.
    /// </summary>
    public Geometry? CreateGeometry()
    {
        if (_rects.Count == 0)
            return null;

        var group = new GeometryGroup { FillRule = FillRule.Nonzero };
        foreach (var rect in _rects)
            group.Children.Add(new RectangleGeometry(rect, CornerRadius, CornerRadius));
        group.Freeze();
        return group;
    }

    /// <summary>
    /// Rounds the edges to whole pixels, offset by half the border so a border line stays sharp.
    /// </summary>
    private Rect Align(Rect rect)
    {
        var half = BorderThickness / 2;
        var left = Math.Round(rect.Left) + half;
        var top = Math.Round(rect.Top) + half;
        var right = Math.Round(rect.Right) - half;
        var bottom = Math.Round(rect.Bottom) - half;
        return new Rect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
    }
}
