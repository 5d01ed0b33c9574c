/*
 * A non-interactive visual layer that paints a background behind each stored string segment of an
 * AvalonEdit text area. It listens weakly to the text view's visual-line and scroll-offset changes
 * and redraws on each, so highlights follow scrolling and re-layout. Drawing reuses the text
 * area's selection machinery. Each segment becomes a Selection whose pieces are fed to a
 * BackgroundGeometryBuilder. The result is filled with HighlightBrush, or yellow when that is
 * null, and outlined with the selection border.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Logging;
using ZLogger;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public sealed class ReadingHighlightLayer : UIElement, IWeakEventListener
{
	private readonly ILogger<ReadingHighlightLayer>? _logger = LogManager.CreateLogger<ReadingHighlightLayer>();

	private readonly Brush DefaultBrush = new SolidColorBrush(Colors.Yellow);

	private readonly TextArea _textArea;

	private readonly TextView _textView;

	public ReadingHighlightLayer(TextArea textArea)
	{
		IsHitTestVisible = false;
		_textArea = textArea;
		_textView = textArea.TextView;
		TextViewWeakEventManager.VisualLinesChanged.AddListener(_textView, this);
		TextViewWeakEventManager.ScrollOffsetChanged.AddListener(_textView, this);
	}

	public List<StringSegment> StringSegment { get; } = new(8);

	public Brush? HighlightBrush { get; set; }

	/// <summary>
	/// Returning false tells the weak event manager that an event from any other manager type was
	/// not handled.
	/// </summary>
	bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object? sender, EventArgs e)
	{
		if (managerType == typeof(TextViewWeakEventManager.VisualLinesChanged)
		    || managerType == typeof(TextViewWeakEventManager.ScrollOffsetChanged))
		{
			InvalidateVisual();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Both hit-test overrides return null, so the layer never takes mouse input from the text
	/// beneath it.
	/// </summary>
	protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
	{
		return null;
	}

	protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters)
	{
		return null;
	}

	protected override void OnRender(DrawingContext drawingContext)
	{
		try
		{
			base.OnRender(drawingContext);

			var selectionBorder = _textArea.SelectionBorder;
			var background = HighlightBrush ?? DefaultBrush;

			foreach (var segment in StringSegment)
			{
				// If a segment was cut from text other than the current document, this whole pass
				// stops, leaving that segment and any later ones undrawn.
				if (_textArea.Document.Text != segment.Buffer)
					return;

				// The end is offset plus length: offset 10 with length 5 selects from 10 up to 15.
				var selection = Selection.Create(_textArea, segment.Offset, segment.Offset + segment.Length);
				var backgroundGeometryBuilder = new BackgroundGeometryBuilder
				{
					AlignToWholePixels = true,
					BorderThickness = 0.0,
					ExtendToFullWidthAtLineEnd =
						_textArea.Selection.EnableVirtualSpace,
					CornerRadius = _textArea.SelectionCornerRadius
				};

				foreach (var selectionSegment in selection.Segments)
					backgroundGeometryBuilder.AddSegment(_textView, selectionSegment);

				if (backgroundGeometryBuilder.CreateGeometry() is { } geometry)
					drawingContext.DrawGeometry(background, selectionBorder, geometry);
			}
		}
		catch (Exception ex)
		{
			_logger?.OnError()
				?.ZLogError(ex, $"{CallerInfo.Here()}");
		}
	}
}
