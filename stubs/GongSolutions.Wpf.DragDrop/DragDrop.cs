// Stand-in for the package GongSolutions.Wpf.DragDrop (not served here): the drop-target
// contract the project implements and the insertion adorner it asks for.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

public interface IDragInfo
{
    object? Data { get; }
    int SourceIndex { get; }
}

public interface IDropInfo
{
    object? Data { get; }
    IDragInfo? DragInfo { get; }
    int InsertIndex { get; }
    DragDropEffects Effects { get; set; }
    Type? DropTargetAdorner { get; set; }
}

public interface IDropTarget
{
    void DragOver(IDropInfo dropInfo);
    void Drop(IDropInfo dropInfo);
}

public static class DropTargetAdorners
{
    public static Type Insert => typeof(DropTargetInsertionAdorner);
}

/// <summary>
/// Draws a line across the top edge of the adorned element, where an item would be inserted.
/// </summary>
public sealed class DropTargetInsertionAdorner : Adorner
{
    public DropTargetInsertionAdorner(UIElement adornedElement) : base(adornedElement)
    {
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var pen = new Pen(SystemColors.HighlightBrush, 2);
        drawingContext.DrawLine(pen, new Point(0, 0), new Point(AdornedElement.RenderSize.Width, 0));
    }
}
