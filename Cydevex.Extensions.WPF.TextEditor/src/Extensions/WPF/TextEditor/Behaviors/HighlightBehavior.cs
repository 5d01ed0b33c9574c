/*
 * Attached properties that let a highlight source paint text ranges onto an AvalonEdit editor.
 * Setting Receiver subscribes the editor to the source's Highlight and Reset events. Highlight
 * adds a segment to a per-editor ReadingHighlightLayer, and Reset clears all segments. The layer
 * is created on first use and stored in the ReadingHighlightLayer attached property, so later
 * calls reuse the same instance. HighlightBrush is copied onto that layer when it changes. All
 * layer work is posted through the editor's dispatcher, so it runs on the editor's thread wherever
 * the event was raised.
 */
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Rendering;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.WPF.TextEditor.Highlight;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class HighlightBehavior
{
	public static readonly DependencyProperty ReceiverProperty = DependencyProperty.RegisterAttached(
		"Receiver", typeof(TextEditorHighlight), typeof(HighlightBehavior), new PropertyMetadata(null, ReceiverChanged));

	public static void SetReceiver(DependencyObject element, TextEditorHighlight? value)
	{
		element.SetValue(ReceiverProperty, value);
	}

	public static TextEditorHighlight? GetReceiver(DependencyObject element)
	{
		return element.GetValue(ReceiverProperty) as TextEditorHighlight;
	}

	public static readonly DependencyProperty ReadingHighlightLayerProperty = DependencyProperty.RegisterAttached(
		"ReadingHighlightLayer", typeof(ReadingHighlightLayer), typeof(HighlightBehavior), new PropertyMetadata(null));

	public static void SetReadingHighlightLayer(DependencyObject element, ReadingHighlightLayer? value)
	{
		element.SetValue(ReadingHighlightLayerProperty, value);
	}

	public static ReadingHighlightLayer? GetReadingHighlightLayer(DependencyObject element)
	{
		return element.GetValue(ReadingHighlightLayerProperty) as ReadingHighlightLayer;
	}

	public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.RegisterAttached(
		"HighlightBrush", typeof(Brush), typeof(HighlightBehavior), new PropertyMetadata(null, BrushChanged));

	public static void SetHighlightBrush(DependencyObject element, Brush? value)
	{
		element.SetValue(HighlightBrushProperty, value);
	}

	public static Brush? GetHighlightBrush(DependencyObject element)
	{
		return element.GetValue(HighlightBrushProperty) as Brush;
	}

	/// <summary>
	/// Acts only on TextEditor targets. The layer is initialized first, so a brush set before any
	/// highlight arrives is still applied. The brush is read back from the attached property when
	/// the posted work runs, not taken from e.
	/// </summary>
	private static void BrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		textEditor.Dispatcher.InvokeAsync(() =>
		{
			TryInitializeLayer(textEditor);
			var layer = GetReadingHighlightLayer(textEditor);
			if (layer is not null)
				layer.HighlightBrush = GetHighlightBrush(textEditor);
		});
	}

	/// <summary>
	/// Only a non-null TextEditorHighlight set on a TextEditor is subscribed to.
	/// </summary>
	private static void ReceiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		if (e.NewValue is not TextEditorHighlight newValue)
			return;

		newValue.Highlight += (_, args) => SetHighlight(textEditor, args.Value);
		newValue.Reset += (_, _) => ResetHighlight(textEditor);
	}

	private static void SetHighlight(ICSharpCode.AvalonEdit.TextEditor textEditor, StringSegment stringSegment)
	{
		textEditor.Dispatcher.InvokeAsync(() =>
		{
			TryInitializeLayer(textEditor);
			var layer = GetReadingHighlightLayer(textEditor);

			if (layer is not null)
			{
				// Segments accumulate until Reset clears them. List.Add keeps duplicates, so the
				// same range is drawn again.
				layer.StringSegment.Add(stringSegment);
				// Asks the text view to redraw its selection layer, which the highlight layer sits
				// directly above.
				textEditor.TextArea?.TextView?.InvalidateLayer(KnownLayer.Selection);
			}
		});
	}

	private static void ResetHighlight(ICSharpCode.AvalonEdit.TextEditor textEditor)
	{
		textEditor.Dispatcher.InvokeAsync(() =>
		{
			TryInitializeLayer(textEditor);
			var layer = GetReadingHighlightLayer(textEditor);

			if (layer is not null)
			{
				layer.StringSegment.Clear();
				textEditor.TextArea?.TextView?.InvalidateLayer(KnownLayer.Selection);
			}
		});
	}

	/// <summary>
	/// Creates the layer once per editor and inserts it above the selection layer, so highlights
	/// draw over the selection background. The layer is then cached so later calls find it and skip
	/// creation.
	/// </summary>
	private static void TryInitializeLayer(ICSharpCode.AvalonEdit.TextEditor textEditor)
	{
		if (GetReadingHighlightLayer(textEditor) is null)
		{
			var layer = new ReadingHighlightLayer(textEditor.TextArea);
			textEditor.TextArea.TextView.InsertLayer(layer, KnownLayer.Selection, LayerInsertionPosition.Above);
			SetReadingHighlightLayer(textEditor, layer);
		}
	}
}
