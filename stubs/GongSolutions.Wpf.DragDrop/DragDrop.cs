// Stand-in for the package GongSolutions.Wpf.DragDrop (not served here): the drop-target
// contract the project implements, the insertion adorner it asks for, and the attached properties
// that make an element a drop target.
using System.Windows;
using System.Windows.Controls;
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

/// <summary>
/// The attached properties that make an element a drop target: WPF's own drag events over it are
/// handed to its <see cref="IDropTarget"/> as DragOver and Drop.
/// </summary>
public static class DragDrop
{
    public static readonly DependencyProperty IsDropTargetProperty =
        DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

    public static readonly DependencyProperty DropHandlerProperty =
        DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

    public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);

    public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);

    public static IDropTarget? GetDropHandler(UIElement element) => (IDropTarget?)element.GetValue(DropHandlerProperty);

    public static void SetDropHandler(UIElement element, IDropTarget? value) => element.SetValue(DropHandlerProperty, value);

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element) return;

        element.AllowDrop = (bool)e.NewValue;
        element.DragEnter -= OnDragOver;
        element.DragOver -= OnDragOver;
        element.Drop -= OnDrop;
        if ((bool)e.NewValue)
        {
            element.DragEnter += OnDragOver;
            element.DragOver += OnDragOver;
            element.Drop += OnDrop;
        }
    }

    private static void OnDragOver(object sender, DragEventArgs e)
    {
        if (GetDropHandler((UIElement)sender) is not { } handler) return;

        var dropInfo = new DropInfo(sender, e);
        handler.DragOver(dropInfo);
        e.Effects = dropInfo.Effects;
        e.Handled = true;
    }

    private static void OnDrop(object sender, DragEventArgs e)
    {
        if (GetDropHandler((UIElement)sender) is not { } handler) return;

        // The handler is asked again, as on each move, and drops only what it accepts.
        var dropInfo = new DropInfo(sender, e);
        handler.DragOver(dropInfo);
        if (dropInfo.Effects != DragDropEffects.None) handler.Drop(dropInfo);
        e.Effects = dropInfo.Effects;
        e.Handled = true;
    }

    /// <summary>
    /// One drag event over a target. Over an items control the insert index is the item under the
    /// pointer, or the one after it in the item's lower half, or the end of the list.
    /// </summary>
    private sealed class DropInfo : IDropInfo
    {
        public DropInfo(object sender, DragEventArgs e)
        {
            Data = e.Data;
            if (sender is ItemsControl itemsControl)
            {
                InsertIndex = itemsControl.Items.Count;
                if (ItemsControl.ContainerFromElement(itemsControl, (DependencyObject)e.OriginalSource) is FrameworkElement container)
                {
                    var index = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
                    if (index >= 0) InsertIndex = e.GetPosition(container).Y > container.ActualHeight / 2 ? index + 1 : index;
                }
            }
        }

        public object? Data { get; }

        public IDragInfo? DragInfo => null;

        public int InsertIndex { get; }

        public DragDropEffects Effects { get; set; }

        public Type? DropTargetAdorner { get; set; }
    }
}
