/*
 * An attached property whose Style value is applied to the inner TextArea of an AvalonEdit
 * TextEditor.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class TextAreaStyle
{
	public static readonly DependencyProperty TextAreaStyleProperty = DependencyProperty.RegisterAttached(
		"TextAreaStyle", typeof(Style), typeof(TextAreaStyle), new PropertyMetadata(null, PropertyChangedCallback));

	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		// A null value leaves the text area's current style in place, and targets other than
		// TextEditor are ignored.
		if (e.NewValue is Style style)
			textEditor.TextArea.Style = style;
	}

	public static void SetTextAreaStyle(DependencyObject element, Style? value)
	{
		element.SetValue(TextAreaStyleProperty, value);
	}

	public static Style? GetTextAreaStyle(DependencyObject element)
	{
		return (Style?)element.GetValue(TextAreaStyleProperty);
	}
}
