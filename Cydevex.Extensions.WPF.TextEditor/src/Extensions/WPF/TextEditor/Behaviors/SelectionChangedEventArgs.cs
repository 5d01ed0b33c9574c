/*
 * Routed event arguments that carry a text area's Selection to SelectionChanged handlers.
 */
using System.Windows;
using ICSharpCode.AvalonEdit.Editing;

namespace Cydevex.Extensions.WPF.TextEditor.Behaviors;

public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs args);

public sealed class SelectionChangedEventArgs : RoutedEventArgs
{
	public SelectionChangedEventArgs(Selection selection)
	{
		Selection = selection;
	}

	public Selection Selection { get; }
}
