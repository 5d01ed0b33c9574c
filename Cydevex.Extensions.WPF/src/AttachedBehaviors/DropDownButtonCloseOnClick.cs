/*
 * Makes a toolkit DropDownButton close when a Button inside its open drop-down is clicked. Setting
 * CloseOnClick to true hooks the Opened and Closed events; opening adds a click listener and
 * closing removes it, so clicks are only watched while the drop-down is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public static class DropDownButtonCloseOnClick
{
    public static readonly DependencyProperty CloseOnClickProperty =
        DependencyProperty.RegisterAttached("CloseOnClick", typeof(bool), typeof(DropDownButtonCloseOnClick),
            new PropertyMetadata(false, CloseOnClickChanged));

    public static void SetCloseOnClick(DependencyObject element, bool value)
    {
        element.SetValue(CloseOnClickProperty, value);
    }

    public static bool GetCloseOnClick(DependencyObject element)
    {
        return (bool)element.GetValue(CloseOnClickProperty);
    }


    private static void CloseOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DropDownButton dropDownButton)
        {
            return;
        }

        // Any value other than true, including false, unhooks both handlers.
        if (e.NewValue is true)
        {
            dropDownButton.Opened += DropDownButtonOnOpened;
            dropDownButton.Closed += DropDownButtonOnClosed;
        }
        else
        {
            dropDownButton.Opened -= DropDownButtonOnOpened;
            dropDownButton.Closed -= DropDownButtonOnClosed;
        }
    }

    private static void DropDownButtonOnOpened(object sender, RoutedEventArgs e)
    {
        if (sender is DropDownButton dropDownButton)
        {
            // Passing true also receives clicks that an inner button has already marked handled.
            dropDownButton.AddHandler(ButtonBase.ClickEvent, (RoutedEventHandler)OnClick, true);
        }
    }

    private static void DropDownButtonOnClosed(object sender, RoutedEventArgs e)
    {
        if (sender is DropDownButton dropDownButton)
        {
            // The cast yields a delegate equal to the one added on open, so the removal matches
            // it.
            dropDownButton.RemoveHandler(ButtonBase.ClickEvent, (RoutedEventHandler)OnClick);
        }
    }

    private static void OnClick(object sender, RoutedEventArgs routedEventArgs)
    {
        var dropDownButton = routedEventArgs.Source as DropDownButton;

        if (dropDownButton?.IsOpen == true)
        {
            // Only clicks that start on a Button close it; clicks on other content in the
            // drop-down leave it open.
            if (routedEventArgs.OriginalSource is Button)
            {
                dropDownButton.IsOpen = false;
            }
        }
    }
}
