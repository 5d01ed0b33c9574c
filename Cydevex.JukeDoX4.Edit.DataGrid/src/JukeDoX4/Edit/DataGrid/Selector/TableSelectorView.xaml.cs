/*
 * Code-behind for the table selector view; it only loads its XAML.
 */
using Cydevex.Extensions.WPF.Collection;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Selector;


public partial class TableSelectorView : UserControl
{
	public TableSelectorView()
	{
		this.InitializeComponent();
	}
}
