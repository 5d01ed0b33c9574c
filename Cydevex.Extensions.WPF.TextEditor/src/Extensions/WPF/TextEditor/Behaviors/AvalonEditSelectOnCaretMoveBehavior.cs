/*
 * Selects a tag-like span around the caret in an AvalonEdit editor. When a left click or a
 * navigation key is released with no modifier keys and nothing is selected, it takes the text from
 * the nearest '<' before the caret to the nearest '>' after it. It matches that text against each
 * pattern from AutoSelectList and selects the first match that contains the caret, or clears the
 * selection when nothing matches. While a navigation key is held down, each caret move also
 * selects a match. Releasing Escape clears the selection, and EnableAutoSelect switches every
 * handler on or off.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.Xaml.Behaviors;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

[Logging("StaticLogger", "_logger")]
public sealed partial class AvalonEditSelectOnCaretMoveBehavior : Behavior<ICSharpCode.AvalonEdit.TextEditor>
{
    /// <summary>
    /// Defaults to true; every handler returns at once while it is false.
    /// </summary>
    public static readonly DependencyProperty EnableAutoSelectProperty = DependencyProperty.Register(
        nameof(EnableAutoSelect),
        typeof(bool),
        typeof(AvalonEditSelectOnCaretMoveBehavior),
        new FrameworkPropertyMetadata(defaultValue: true)
    );

    public bool EnableAutoSelect
    {
        get => (bool)GetValue(EnableAutoSelectProperty);
        set => SetValue(EnableAutoSelectProperty, value);
    }

    /// <summary>
    /// Defaults to null; while it is null, GetTagSelection returns Invalid and nothing is
    /// auto-selected.
    /// </summary>
    public static readonly DependencyProperty AutoSelectListProperty = DependencyProperty.Register(
        nameof(AutoSelectList),
        typeof(IAutoSelectList),
        typeof(AvalonEditSelectOnCaretMoveBehavior),
        new FrameworkPropertyMetadata(defaultValue: null)
    );

    public IAutoSelectList AutoSelectList
    {
        get => GetValue(AutoSelectListProperty) as IAutoSelectList;
        set => SetValue(AutoSelectListProperty, value);
    }

    private bool ReentrantCheck { get; set; }

    /// <summary>
    /// キー移動中かどうか
    /// </summary>
    private bool CursorMoveKeyPressing { get; set; }

    /// <summary>
    /// Handlers are added with handledEventsToo set to true, so they still run after the editor
    /// marks the mouse or key event handled. KeyUp and EscapeWatcher both listen to KeyUpEvent and
    /// both run on every key release.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.TextArea.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(LeftMouseButtonDown), true);
        AssociatedObject.TextArea.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(LeftMouseButtonUp), true);
        AssociatedObject.TextArea.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(KeyDown), true);
        AssociatedObject.TextArea.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(KeyUp), true);
        AssociatedObject.TextArea.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(EscapeWatcher), true);
        AssociatedObject.TextArea.Caret.PositionChanged += CaretOnPositionChanged;
        AssociatedObject.TextArea.SelectionChanged += TextAreaOnSelectionChanged;
    }

    /// <summary>
    /// RemoveHandler gets new delegate instances, which still match the added ones because delegate
    /// equality compares target and method.
    /// </summary>
    protected override void OnDetaching()
    {
        AssociatedObject.TextArea.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(LeftMouseButtonDown));
        AssociatedObject.TextArea.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(LeftMouseButtonUp));
        AssociatedObject.TextArea.RemoveHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(KeyDown));
        AssociatedObject.TextArea.RemoveHandler(UIElement.KeyUpEvent, new KeyEventHandler(KeyUp));
        AssociatedObject.TextArea.RemoveHandler(UIElement.KeyUpEvent, new KeyEventHandler(EscapeWatcher));
        AssociatedObject.TextArea.Caret.PositionChanged -= CaretOnPositionChanged;
        AssociatedObject.TextArea.SelectionChanged -= TextAreaOnSelectionChanged;
        base.OnDetaching();
    }

    /// <summary>
    /// Only an Escape release with no modifier keys clears the selection.
    /// </summary>
    private void EscapeWatcher(object sender, KeyEventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{e} {CallerInfo.Here()}");

        if (Keyboard.Modifiers != ModifierKeys.None)
        {
            return;
        }

        if (e.Key != Key.Escape)
        {
            return;
        }

        AssociatedObject.TextArea.ClearSelection();
    }

    private void LeftMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{e} {CallerInfo.Here()}");
    }

    /// <summary>
    /// Modifier keys, as in Shift+click, and an existing selection, as after a drag, both skip
    /// auto-selection, so only a plain click selects.
    /// </summary>
    private void LeftMouseButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{e} {CallerInfo.Here()}");

        if (e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        if (Keyboard.Modifiers != ModifierKeys.None)
        {
            return;
        }

        if (AssociatedObject.SelectionLength > 0)
        {
            // すでに選択済みならスキップ
            return;
        }

        if (SelectTagCore() is { } selection)
        {
            AssociatedObject.TextArea.Selection = selection;
        }
        else
        {
            AssociatedObject.TextArea.ClearSelection();
        }
    }

    /// <summary>
    /// Sets the flag only for plain navigation keys, so Shift+Arrow never sets it. Because this is
    /// the preview event, the flag is already set when the key moves the caret, and it stays set
    /// through auto-repeat.
    /// </summary>
    private void KeyDown(object sender, KeyEventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{e} {CallerInfo.Here()}");

        if (Keyboard.Modifiers != ModifierKeys.None)
        {
            return;
        }

        if (e.Key is Key.Left or Key.Right or Key.Up or Key.Down or Key.Home or Key.End or Key.PageUp or Key.PageDown)
        {
            CursorMoveKeyPressing = true;
            return;
        }
    }

    /// <summary>
    /// Only a plain navigation key release reaches the try block, and its finally resets the flag
    /// whether the method selects, skips or throws.
    /// </summary>
    private void KeyUp(object sender, KeyEventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{e} {CallerInfo.Here()}");

        if (Keyboard.Modifiers != ModifierKeys.None)
        {
            return;
        }

        if (e.Key is not (Key.Left or Key.Right or Key.Up or Key.Down or Key.Home or Key.End or Key.PageUp or Key.PageDown))
        {
            return;
        }

        try
        {
            // CaretOnPositionChanged may already have selected a match while the key was held, and
            // this check keeps that selection.
            if (AssociatedObject.SelectionLength > 0)
            {
                // すでに選択済みならスキップ
                return;
            }

            if (SelectTagCore() is { } selection)
            {
                AssociatedObject.TextArea.Selection = selection;
            }
            else
            {
                AssociatedObject.TextArea.ClearSelection();
            }
        }
        finally
        {
            CursorMoveKeyPressing = false;
        }
    }

    /// <summary>
    /// Acts only while a navigation key is held. It never clears the selection when no match is
    /// found, and it ignores any existing selection.
    /// </summary>
    private void CaretOnPositionChanged(object sender, EventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{CallerInfo.Here()}");

        if (CursorMoveKeyPressing)
        {
            if (SelectTagCore() is { } selection)
            {
                AssociatedObject.TextArea.Selection = selection;
            }
        }
    }

    private void TextAreaOnSelectionChanged(object sender, EventArgs e)
    {
        if (!EnableAutoSelect)
        {
            return;
        }

        _logger.OnTrace()?.ZLogTrace($"{CallerInfo.Here()}");
    }

    /// <summary>
    /// Turns the range into an editor selection from offset to offset + length; for example, offset
    /// 10 and length 5 selects 10 to 15. A negative or empty range gives null.
    /// </summary>
    private Selection SelectTagCore()
    {
        var text = AssociatedObject.Text;
        var caretIndex = AssociatedObject.CaretOffset;
        var selection = AssociatedObject.TextArea.Selection;
        var selectionStart = AssociatedObject.SelectionStart;
        var selectionLength = AssociatedObject.SelectionLength;

        var (offset, length) = GetTagSelection(text, caretIndex);
        if (offset >= 0 && length > 0)
        {
            return Selection.Create(AssociatedObject.TextArea, offset, offset + length);
        }

        return null;
    }

    /// <summary>
    /// Invalid (-1, -1) is the no-match value, and IsInvalid also treats a zero length as invalid.
    /// </summary>
    private readonly record struct TextRange(int Offset, int Length) : IEquatable<TextRange>
    {
        public static TextRange Invalid { get; } = new(-1, -1);

        public int Offset { get; init; } = Offset;
        public int Length { get; init; } = Length;
        public bool IsInvalid => Offset < 0 || Length <= 0;
        public int End => Offset + Length;

        /// <summary>
        /// Tests whether [index, index + length) fits inside [Offset, End]. With Offset 5 and
        /// Length 4, End is 9, so Contains(6, 3) is true and Contains(6, 4) is false because it
        /// reaches 10.
        /// </summary>
        public bool Contains(int index, int length)
        {
            if (index < Offset)
            {
                return false;
            }

            if (index + length > End)
            {
                return false;
            }

            return true;
        }
    }

    private Selection ExpandTag()
    {
        var text = AssociatedObject.Text;
        var caretIndex = AssociatedObject.CaretOffset;
        var selectionStart = AssociatedObject.SelectionStart;
        var selectionLength = AssociatedObject.SelectionLength;

        var t = GetTagSelection(text, caretIndex);
        if (t.IsInvalid)
        {
            return null;
        }

        if (!t.Contains(selectionStart, selectionLength))
        {
            return null;
        }

        return Selection.Create(AssociatedObject.TextArea, t.Offset, t.End);
    }

    /// <summary>
    /// Narrows the bracketed range to a pattern match. Patterns from AllPattern are tried in order,
    /// and the first match that contains the caret wins; its offset and length are used directly as
    /// document offsets. A caret at or past the end of the text returns Invalid, so a caret at the
    /// very end never selects.
    /// </summary>
    private TextRange GetTagSelection(string text, int caret)
    {
        if (text.Length == 0)
        {
            return TextRange.Invalid;
        }

        if (caret >= text.Length)
        {
            return TextRange.Invalid;
        }

        if (AutoSelectList is not { } autoSelectList)
        {
            return TextRange.Invalid;
        }

        var (offset, length) = GetTagRange(text, caret);
        if (offset < 0 || length < 0)
        {
            return TextRange.Invalid;
        }

        // Patterns see only the bracketed span, brackets included, and not the whole document.
        StringSegment original = new(text, offset, length);
        foreach (var pattern in autoSelectList.AllPattern())
        {
            if (original.Match(pattern, out var match))
            {
                if (match.ContainsOffset(caret))
                {
                    return new TextRange(match.Offset, match.Length);
                }
            }
        }

        return TextRange.Invalid;
    }

    /// <summary>
    /// Returns the span from the last '&lt;' at or before the caret to the first '&gt;' at or after
    /// it, inclusive. For "a&lt;b&gt;c" with the caret at 2, '&lt;' is at 1 and '&gt;' at 3, giving
    /// (1, 3), which covers "&lt;b&gt;". A caret at 1 sits on '&lt;' and a caret at 4 follows
    /// '&gt;', so both return Invalid.
    /// </summary>
    private static TextRange GetTagRange(string text, int caret)
    {
        if (text.Length == 0)
        {
            return TextRange.Invalid;
        }

        if (caret >= text.Length)
        {
            return TextRange.Invalid;
        }

        var c = text[caret];

        if (c == '<')
        {
            return TextRange.Invalid;
        }

        if (caret > 0)
        {
            var previous = text[caret - 1];

            if (previous == '>')
            {
                return TextRange.Invalid;
            }
        }

        var endIndex = text.IndexOf('>', caret);
        if (endIndex < 0)
        {
            return TextRange.Invalid;
        }

        // Searches backward from the caret; since text[caret] is not '<', any match lies before
        // the caret.
        var startIndex = text.LastIndexOf('<', caret);
        if (startIndex < 0)
        {
            return TextRange.Invalid;
        }

        return new TextRange(startIndex, (endIndex - startIndex) + 1);
    }
}
