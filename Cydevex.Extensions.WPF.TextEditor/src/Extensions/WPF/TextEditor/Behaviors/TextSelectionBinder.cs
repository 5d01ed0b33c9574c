/*
 * An attachable behavior that exposes an AvalonEdit editor's Caret and Selection as bindable
 * dependency properties. It also lets a TextSelectionCommunicator reset the selection. On attach
 * it copies the text area's caret and selection, then mirrors each later SelectionChanged into
 * Selection. Swapping the Communicator moves the reset subscription from the old instance to the
 * new one. A reset request moves the caret to offset 0, clears the selection and scrolls to the
 * top left.
 */
using System.Threading;
using System.Windows;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using Microsoft.Xaml.Behaviors;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public sealed class TextSelectionBinder : Behavior<ICSharpCode.AvalonEdit.TextEditor>
{
	public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
		nameof(Selection), typeof(Selection), typeof(TextSelectionBinder),
		new PropertyMetadata(null, PropertyChangedCallback));

	/// <summary>
	/// Has no change callback: Initialize fills it as output for bindings.
	/// </summary>
	public static readonly DependencyProperty CaretProperty = DependencyProperty.Register(nameof(Caret), typeof(Caret),
		typeof(TextSelectionBinder), new PropertyMetadata(null));

	public static readonly DependencyProperty CommunicatorProperty = DependencyProperty.Register(
		nameof(Communicator), typeof(TextSelectionCommunicator), typeof(TextSelectionBinder),
		new PropertyMetadata(null, CommunicatorChanged));

	public TextSelectionCommunicator Communicator
	{
		get => (TextSelectionCommunicator)GetValue(CommunicatorProperty);
		set => SetValue(CommunicatorProperty, value);
	}

	/// <summary>
	/// Guards SelectionChanged so that the write it performs cannot re-enter it.
	/// </summary>
	private bool IsChanging { get; set; }

	public Selection Selection
	{
		get => (Selection)GetValue(SelectionProperty);
		set => SetValue(SelectionProperty, value);
	}

	public Caret Caret
	{
		get => (Caret)GetValue(CaretProperty);
		set => SetValue(CaretProperty, value);
	}

	private static void CommunicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not TextSelectionBinder textSelectionBinder)
			return;

		if (e.OldValue is TextSelectionCommunicator oldValue)
			textSelectionBinder.Unregister(oldValue);

		if (e.NewValue is TextSelectionCommunicator newValue)
			textSelectionBinder.Register(newValue);
	}

	private void Register(TextSelectionCommunicator communicator)
	{
		communicator.ResetSelection += CommunicatorOnResetSelection;
	}

	private void Unregister(TextSelectionCommunicator communicator)
	{
		communicator.ResetSelection -= CommunicatorOnResetSelection;
	}

	private void CommunicatorOnResetSelection(object? sender, EventArgs e)
	{
		// Does nothing before the behavior is attached, when AssociatedObject is null.
		if (AssociatedObject is not { } textEditor)
			return;

		// Requests raised off the editor's dispatcher thread are ignored, not marshalled.
		if (Thread.CurrentThread != textEditor.Dispatcher.Thread)
			return;

		textEditor.CaretOffset = 0;
		textEditor.TextArea.ClearSelection();
		textEditor.ScrollToHorizontalOffset(0d);
		textEditor.ScrollToVerticalOffset(0d);
	}

	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not TextSelectionBinder textSelectionBinder)
			return;

		if (e.NewValue is not Selection newValue)
			return;

		textSelectionBinder.SelectionChanged(newValue);
	}

	private void SelectionChanged(Selection s)
	{
		if (IsChanging)
			return;

		try
		{
			IsChanging = true;
			Selection = s;
		}
		finally
		{
			IsChanging = false;
		}
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		Initialize();
	}

	/// <summary>
	/// Runs from OnAttached because AssociatedObject is only set once the behavior is attached.
	/// </summary>
	private void Initialize()
	{
		Caret = AssociatedObject.TextArea.Caret;
		Selection = AssociatedObject.TextArea.Selection;
		AssociatedObject.TextArea.SelectionChanged += TextAreaOnSelectionChanged;
	}

	private void TextAreaOnSelectionChanged(object? sender, EventArgs e)
	{
		if (sender is TextArea textArea)
			Selection = textArea.Selection;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
	}
}
