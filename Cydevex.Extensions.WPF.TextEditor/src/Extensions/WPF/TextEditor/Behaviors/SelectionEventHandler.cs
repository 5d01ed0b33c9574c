/*
 * An attached property that registers a SelectionChangedEventHandler for the routed
 * SelectionChanged event on any UIElement, so markup can hook that event through a property.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class SelectionEventHandler
{
	public static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached(
		"Handler", typeof(SelectionChangedEventHandler), typeof(SelectionEventHandler),
		new PropertyMetadata(null, PropertyChangedCallback));

	public static void SetHandler(DependencyObject element, SelectionChangedEventHandler value)
	{
		element.SetValue(HandlerProperty, value);
	}

	public static SelectionChangedEventHandler GetHandler(DependencyObject element)
	{
		return (SelectionChangedEventHandler)element.GetValue(HandlerProperty);
	}

	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not UIElement element)
			return;

		// Only a non-null handler is added. AddHandler without handledEventsToo skips events
		// already marked handled.
		if (e.NewValue is SelectionChangedEventHandler handler)
			element.AddHandler(SelectionEventBehavior.SelectionChanged, handler);
	}
}
