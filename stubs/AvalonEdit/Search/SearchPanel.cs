// Stand-in for the package AvalonEdit (not served here): the search panel. Ctrl+F opens it over
// the top right of the text, Enter or F3 finds the next match, Shift+Enter or Shift+F3 the
// previous one, and Esc closes it.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Search;

/// <summary>
/// The labels of the search panel; override to translate them.
/// </summary>
public class Localization
{
    public virtual string MatchCaseText => "Match case";

    public virtual string MatchWholeWordsText => "Match whole words";

    public virtual string UseRegexText => "Use regular expressions";

    public virtual string FindNextText => "Find next (F3)";

    public virtual string FindPreviousText => "Find previous (Shift+F3)";

    public virtual string ErrorText => "Error: ";

    public virtual string NoMatchesFoundText => "No matches found!";
}

/// <summary>
/// Only the selected match is marked here, while AvalonEdit's panel also paints every visible match
/// with its MarkerBrush. AvalonEdit's panel also makes Open, Close, FindNext, FindPrevious,
/// MatchCase, WholeWords and UseRegex public.
/// </summary>
public class SearchPanel : Border
{
    private static readonly RoutedCommand FindNext = new(nameof(FindNext), typeof(SearchPanel), [new KeyGesture(Key.F3)]);
    private static readonly RoutedCommand FindPrevious = new(nameof(FindPrevious), typeof(SearchPanel), [new KeyGesture(Key.F3, ModifierKeys.Shift)]);

    private readonly TextArea _textArea;
    private readonly TextBox _searchText = new() { Width = 160, Margin = new Thickness(2) };
    private readonly Button _previous = new() { Content = "↑", Width = 24, Margin = new Thickness(2) };
    private readonly Button _next = new() { Content = "↓", Width = 24, Margin = new Thickness(2) };
    private readonly Button _close = new() { Content = "×", Width = 24, Margin = new Thickness(2) };
    private readonly CheckBox _matchCase = new() { Margin = new Thickness(2) };
    private readonly CheckBox _wholeWords = new() { Margin = new Thickness(2) };
    private readonly CheckBox _useRegex = new() { Margin = new Thickness(2) };
    private readonly TextBlock _message = new() { Margin = new Thickness(2), TextWrapping = TextWrapping.Wrap, MaxWidth = 240, Visibility = Visibility.Collapsed };
    private Localization _localization = new();

    private SearchPanel(TextArea textArea)
    {
        _textArea = textArea;
        Visibility = Visibility.Collapsed;
        HorizontalAlignment = HorizontalAlignment.Right;
        VerticalAlignment = VerticalAlignment.Top;
        Margin = new Thickness(0, 0, 20, 0);
        Padding = new Thickness(4);
        BorderThickness = new Thickness(1);
        SetResourceReference(BackgroundProperty, SystemColors.ControlBrushKey);
        SetResourceReference(BorderBrushProperty, SystemColors.ActiveBorderBrushKey);

        var row = new StackPanel { Orientation = Orientation.Horizontal };
        row.Children.Add(_searchText);
        row.Children.Add(_previous);
        row.Children.Add(_next);
        row.Children.Add(_close);
        var panel = new StackPanel();
        panel.Children.Add(row);
        panel.Children.Add(_matchCase);
        panel.Children.Add(_wholeWords);
        panel.Children.Add(_useRegex);
        panel.Children.Add(_message);
        Child = panel;
        UpdateLabels();

        _previous.Click += (_, _) => Find(true);
        _next.Click += (_, _) => Find(false);
        _close.Click += (_, _) => Close();
        _searchText.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter)
            {
                Find(Keyboard.Modifiers == ModifierKeys.Shift);
                e.Handled = true;
            }
        };
        PreviewKeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        };
    }

    /// <summary>
    /// Only the TextEditor overload exists here, while AvalonEdit also offers Install(TextArea).
    /// The panel becomes a text view layer above the caret layer, where AvalonEdit shows it in an
    /// adorner.
    /// </summary>
    public static SearchPanel Install(ICSharpCode.AvalonEdit.TextEditor editor)
    {
        ArgumentNullException.ThrowIfNull(editor);
        var textArea = editor.TextArea;
        var panel = new SearchPanel(textArea);
        textArea.TextView.InsertLayer(panel, KnownLayer.Caret, LayerInsertionPosition.Above);
        textArea.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, (_, e) =>
        {
            panel.Open();
            e.Handled = true;
        }));
        textArea.CommandBindings.Add(new CommandBinding(FindNext, (_, e) =>
        {
            panel.Find(false);
            e.Handled = true;
        }));
        textArea.CommandBindings.Add(new CommandBinding(FindPrevious, (_, e) =>
        {
            panel.Find(true);
            e.Handled = true;
        }));
        return panel;
    }

    public Localization Localization
    {
        get => _localization;
        set
        {
            _localization = value ?? throw new ArgumentNullException(nameof(value));
            UpdateLabels();
        }
    }

    private void UpdateLabels()
    {
        _matchCase.Content = _localization.MatchCaseText;
        _wholeWords.Content = _localization.MatchWholeWordsText;
        _useRegex.Content = _localization.UseRegexText;
        _next.ToolTip = _localization.FindNextText;
        _previous.ToolTip = _localization.FindPreviousText;
    }

    /// <summary>
    /// Opens with the selected text as the search text when the selection is on one line.
    /// </summary>
    private void Open()
    {
        var selection = _textArea.Selection;
        if (selection.SurroundingSegment is { } segment && _textArea.Document is { } document)
        {
            var selected = document.Text.Substring(segment.Offset, segment.Length);
            if (selected.IndexOfAny(['\r', '\n']) < 0)
                _searchText.Text = selected;
        }

        Visibility = Visibility.Visible;
        Dispatcher.InvokeAsync(() =>
        {
            _searchText.Focus();
            _searchText.SelectAll();
        });
    }

    private void Close()
    {
        Visibility = Visibility.Collapsed;
        _textArea.TextView.TextBox.Focus();
    }

    /// <summary>
    /// Searches from the selection towards the end (or the start) and wraps around once; the
    /// match found becomes the selection.
    /// </summary>
    private void Find(bool backward)
    {
        if (_textArea.Document is not { } document || _searchText.Text.Length == 0)
            return;

        Regex regex;
        try
        {
            var pattern = _useRegex.IsChecked == true ? _searchText.Text : Regex.Escape(_searchText.Text);
            if (_wholeWords.IsChecked == true)
                pattern = $@"\b{pattern}\b";
            var options = RegexOptions.Multiline
                          | (_matchCase.IsChecked == true ? RegexOptions.None : RegexOptions.IgnoreCase)
                          | (backward ? RegexOptions.RightToLeft : RegexOptions.None);
            regex = new Regex(pattern, options);
        }
        catch (ArgumentException ex)
        {
            ShowMessage(_localization.ErrorText + ex.Message);
            return;
        }

        var text = document.Text;
        var selection = _textArea.Selection.SurroundingSegment;
        var start = backward
            ? selection?.Offset ?? _textArea.Caret.Offset
            : selection?.EndOffset ?? _textArea.Caret.Offset;
        var match = regex.Match(text, start);
        if (!match.Success || match.Length == 0)
            match = regex.Match(text, backward ? text.Length : 0);

        if (!match.Success || match.Length == 0)
        {
            ShowMessage(_localization.NoMatchesFoundText);
            return;
        }

        ShowMessage(null);
        _textArea.Selection = Selection.Create(_textArea, match.Index, match.Index + match.Length);
        _textArea.ScrollToOffset(match.Index);
    }

    private void ShowMessage(string? message)
    {
        _message.Text = message ?? "";
        _message.Visibility = message is null ? Visibility.Collapsed : Visibility.Visible;
    }
}
