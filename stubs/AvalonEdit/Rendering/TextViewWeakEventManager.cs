// Stand-in for the package AvalonEdit (not served here): weak events of the TextView.
using ICSharpCode.AvalonEdit.Utils;

namespace ICSharpCode.AvalonEdit.Rendering;

/// <summary>
/// Only these two managers exist here; AvalonEdit's TextViewWeakEventManager also has one for
/// DocumentChanged.
/// </summary>
public static class TextViewWeakEventManager
{
    public sealed class VisualLinesChanged : WeakEventManagerBase<VisualLinesChanged, TextView>
    {
        protected override void StartListening(TextView source) => source.VisualLinesChanged += DeliverEvent;

        protected override void StopListening(TextView source) => source.VisualLinesChanged -= DeliverEvent;
    }

    public sealed class ScrollOffsetChanged : WeakEventManagerBase<ScrollOffsetChanged, TextView>
    {
        protected override void StartListening(TextView source) => source.ScrollOffsetChanged += DeliverEvent;

        protected override void StopListening(TextView source) => source.ScrollOffsetChanged -= DeliverEvent;
    }
}
