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
}
