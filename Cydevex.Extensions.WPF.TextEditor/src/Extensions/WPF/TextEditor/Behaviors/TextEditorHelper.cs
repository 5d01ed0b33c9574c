/*
 * An attached flag that, once set to true on an AvalonEdit TextEditor, binds
 * TextEditorCommands.Insert so the command's parameter text is inserted at the caret.
 */
using System.Windows;
using System.Windows.Input;
using Cydevex.Extensions.WPF.TextEditor.Input;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class TextEditorHelper
{
	public static readonly DependencyProperty HandleInsertCommandProperty =
		DependencyProperty.RegisterAttached("HandleInsertCommand", typeof(bool), typeof(TextEditorHelper),
			new PropertyMetadata(false, PropertyChangedCallback));

	public static void SetHandleInsertCommand(DependencyObject element, bool value)
	{
		element.SetValue(HandleInsertCommandProperty, value);
	}

	public static bool GetHandleInsertCommand(DependencyObject element)
	{
		return (bool)element.GetValue(HandleInsertCommandProperty);
	}

	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		var value = e.NewValue;
		// Only a change to true adds a command binding.
		if (value is true)
			textEditor.CommandBindings.Add(new CommandBinding(TextEditorCommands.Insert, Executed));
	}

	private static void Executed(object sender, ExecutedRoutedEventArgs e)
	{
		// Inserts the parameter's string form at CaretOffset. A null parameter throws when
		// ToString is called.
		if (sender is ICSharpCode.AvalonEdit.TextEditor textEditor)
			textEditor.Document.Insert(textEditor.CaretOffset, e.Parameter.ToString());
	}
}
