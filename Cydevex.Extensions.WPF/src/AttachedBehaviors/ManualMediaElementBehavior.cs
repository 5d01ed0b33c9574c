/*
 * Lets a MediaElement be driven by hand: while the attached IsManual flag is true, every change of
 * the element's Source calls Play and then Pause on it. PropertyChangedCallback maps the flag's
 * false-to-true change to Enable and its true-to-false change to Disable. Those two add or remove
 * the Loaded and Unloaded handlers and the Source change subscription. While the flag is on,
 * OnUnloaded drops the Source subscription and OnLoaded puts it back, so Handler is subscribed
 * only while the element is loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

/// <summary>
/// Media Elementを手動制御モードにするかどうかを設定する添付ビヘイビア
/// </summary>
public static class ManualMediaElementBehavior
{
    /// <summary>
    /// Defaults to false, so nothing is hooked until the flag is first set to true on an element.
    /// </summary>
    public static readonly DependencyProperty IsManualProperty =
        DependencyProperty.RegisterAttached("IsManual", typeof(bool), typeof(ManualMediaElementBehavior), new FrameworkPropertyMetadata(false, PropertyChangedCallback));

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Targets that are not a MediaElement accept the value but get no subscriptions.
        if (d is MediaElement mediaElement)
        {
            if (e.OldValue is true) // 通常動作に設定された場合
            {
                if (e.NewValue is false)
                {
                    Disable(mediaElement);
                }
            }
            if (e.OldValue is false) // 手動制御を設定された場合
            {
                if (e.NewValue is true)
                {
                    Enable(mediaElement);
                }
            }
        }
    }

    private static void Enable(MediaElement mediaElement)
    {
        mediaElement.Loaded += OnLoaded;
        mediaElement.Unloaded += OnUnloaded;
        var dp = DependencyPropertyDescriptor.FromProperty(MediaElement.SourceProperty, typeof(MediaElement));
        // Handler is a static method, so every delegate made from it compares equal, which lets
        // OnUnloaded and Disable remove it later.
        dp.AddValueChanged(mediaElement, Handler);
    }

    private static void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is MediaElement mediaElement)
        {
            // Enable has already added Handler before the first Loaded, so removing first keeps a
            // single Source subscription instead of two.
            var dp = DependencyPropertyDescriptor.FromProperty(MediaElement.SourceProperty, typeof(MediaElement));
            dp.RemoveValueChanged(mediaElement, Handler);
            dp.AddValueChanged(mediaElement, Handler);
        }
    }

    private static void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is MediaElement mediaElement)
        {
            var dp = DependencyPropertyDescriptor.FromProperty(MediaElement.SourceProperty, typeof(MediaElement));
            dp.RemoveValueChanged(mediaElement, Handler);
        }
    }

    private static void Disable(MediaElement mediaElement)
    {
        mediaElement.Loaded -= OnLoaded;
        mediaElement.Unloaded -= OnUnloaded;
        var dp = DependencyPropertyDescriptor.FromProperty(MediaElement.SourceProperty, typeof(MediaElement));
        dp.RemoveValueChanged(mediaElement, Handler);
    }

    /// <summary>
    /// Runs after each Source change; Play followed at once by Pause starts the new media and
    /// leaves it paused.
    /// </summary>
    private static void Handler(object? sender, EventArgs e)
    {
        if (sender is MediaElement mediaElement)
        {
            mediaElement.Play();
            mediaElement.Pause();
        }
    }

    public static void SetIsManual(DependencyObject element, bool value)
    {
        element.SetValue(IsManualProperty, value);
    }

    public static bool GetIsManual(DependencyObject element)
    {
        return (bool)element.GetValue(IsManualProperty);
    }
}
