/*
 * Lets XAML turn on AvalonEdit's search panel for a TextEditor through an attached bool property
 * whose change callback installs the panel and sets its labels.
 */
using System.Windows;
using ICSharpCode.AvalonEdit.Search;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public static class TextEditorSearch
{
	public static readonly DependencyProperty EnableSearchProperty = DependencyProperty.RegisterAttached(
		"EnableSearch", typeof(bool), typeof(TextEditorSearch), new PropertyMetadata(false, PropertyChangedCallback));

	public static void SetEnableSearch(DependencyObject element, bool value)
	{
		element.SetValue(EnableSearchProperty, value);
	}

	public static bool GetEnableSearch(DependencyObject element)
	{
		return (bool)element.GetValue(EnableSearchProperty);
	}

	/// <summary>
	/// Installs AvalonEdit's search panel with Japanese labels. Setting the property back to false
	/// does not uninstall the panel.
	/// </summary>
	private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Any element other than an AvalonEdit TextEditor is ignored, so setting the property
		// elsewhere does nothing.
		if (d is not ICSharpCode.AvalonEdit.TextEditor textEditor)
			return;

		var value = e.NewValue;
		// Only a change to true acts; because the registered default is false, the callback first
		// fires when the property becomes true.
		if (value is true)
			SearchPanel.Install(textEditor).Localization = new MyLocalization();
	}

	/// <summary>
	/// Any label not overridden here keeps the base Localization class's text.
	/// </summary>
	private sealed class MyLocalization : ICSharpCode.AvalonEdit.Search.Localization
	{
		public override string MatchCaseText => "大文字と小文字を区別する。";

		public override string MatchWholeWordsText => "単語単位で検索する。";

		public override string UseRegexText => "正規表現を使用する。";

		public override string FindNextText => "次を検索";

		public override string FindPreviousText => "前を検索";

		public override string ErrorText => "エラー: ";

		public override string NoMatchesFoundText => "結果はありません。";
	}
}
