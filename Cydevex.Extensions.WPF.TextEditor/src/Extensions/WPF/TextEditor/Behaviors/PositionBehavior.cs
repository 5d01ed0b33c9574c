/*
 * An attached Receiver property lets a TextEditorPosition scroll an AvalonEdit editor to a text
 * offset. When the receiver changes, the handler stored on the editor is detached from the old
 * receiver. A new handler is then created, stored and attached to the new receiver. Each requested
 * segment is handled later on the editor's dispatcher.
 */
using System.Windows;
using ICSharpCode.AvalonEdit;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.WPF.TextEditor.Position;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class PositionBehavior
{
	public static readonly DependencyProperty ReceiverProperty =
		DependencyProperty.RegisterAttached(
			"Receiver", typeof(TextEditorPosition), typeof(PositionBehavior), new PropertyMetadata(null, ReceiverChanged));

	/// <summary>
	/// Private, so only this class reads or writes the stored handler.
	/// </summary>
	private static readonly DependencyProperty MoveHandlerProperty =
		DependencyProperty.RegisterAttached(
			"MoveHandler", typeof(EventHandler<EventArgs<StringSegment>>), typeof(PositionBehavior));

	private static void ReceiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		// The handler is kept on the editor so it is removed from the previous receiver.
		if (e.OldValue is TextEditorPosition oldValue && textEditor.GetValue(MoveHandlerProperty) is EventHandler<EventArgs<StringSegment>> oldHandler)
			oldValue.MoveRequested -= oldHandler;

		if (e.NewValue is not TextEditorPosition newValue)
			return;

		EventHandler<EventArgs<StringSegment>> handler = (_, args) => SetPosition(textEditor, args.Value);
		textEditor.SetValue(MoveHandlerProperty, handler);
		newValue.MoveRequested += handler;
	}

	public static void SetReceiver(DependencyObject element, TextEditorPosition? value)
	{
		element.SetValue(ReceiverProperty, value);
	}

	public static TextEditorPosition? GetReceiver(DependencyObject element)
	{
		return (TextEditorPosition?)element.GetValue(ReceiverProperty);
	}

	private static void SetPosition(ICSharpCode.AvalonEdit.TextEditor textEditor, StringSegment stringSegment)
	{
		textEditor.Dispatcher.InvokeAsync(() =>
		{
			if (textEditor.Text.Equals(stringSegment.Buffer) is false)
				return;

			var textLocation = textEditor.TextArea.Document.GetLocation(stringSegment.Offset);
			textEditor.ScrollTo(textLocation.Line, textLocation.Column);
		});
	}
}
