/*
 * An attached flag that turns a TextArea's plain SelectionChanged event into the routed
 * SelectionChanged event declared here, carrying the current selection.
 */
using System.Windows;
using ICSharpCode.AvalonEdit.Editing;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class SelectionEventBehavior
{
	public static readonly DependencyProperty RaiseSelectionChangedProperty = DependencyProperty.RegisterAttached(
		"RaiseSelectionChanged", typeof(bool), typeof(SelectionEventBehavior),
		new PropertyMetadata(false, RaiseSelectionChangedChanged));

	public static void SetRaiseSelectionChanged(DependencyObject element, bool value)
	{
		element.SetValue(RaiseSelectionChangedProperty, value);
	}

	public static bool GetRaiseSelectionChanged(DependencyObject element)
	{
		return (bool)element.GetValue(RaiseSelectionChangedProperty);
	}

	private static void RaiseSelectionChangedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not TextArea textArea)
			return;

		var value = e.NewValue;
		// Only a change to true subscribes, and the static handler is shared by every text area.
		if (value is true)
			textArea.SelectionChanged += TextAreaOnSelectionChanged;
	}

	private static void TextAreaOnSelectionChanged(object? sender, EventArgs e)
	{
		if (sender is TextArea textArea)
			textArea.RaiseEvent(new SelectionChangedEventArgs(textArea.Selection)
			{
				RoutedEvent = SelectionChanged, Source = textArea
			});
	}

	/// <summary>
	/// Tunnel routing sends the event from the root element down to the text area, so handlers on
	/// ancestors run first.
	/// </summary>
	public static RoutedEvent SelectionChanged =
		EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Tunnel, typeof(SelectionChangedEventHandler),
			typeof(SelectionEventBehavior));
}
