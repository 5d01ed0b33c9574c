using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary;

/// <summary>
/// TranslationTable.xaml の相互作用ロジック
/// </summary>
public partial class TranslationTable : UserControl
{
	/// <summary>
	/// Only loads markup; Esc and Enter trigger Cancel and Continue.
	/// </summary>
	public TranslationTable()
	{
		InitializeComponent();
	}

	/// <summary>
	/// SelectedItems cannot be bound, so the chosen languages are handed to the view model here.
	/// </summary>
	private void Languages_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (DataContext is TranslationTableViewModel viewModel)
		{
			viewModel.Languages.Value = ((ListBox)sender).SelectedItems.Cast<object>().ToList();
		}
	}
}
