/*
 * Code-behind for the dictionary import view; the constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Import;

/// <summary>
/// DictionaryImportControl.xaml の相互作用ロジック
/// </summary>
public partial class DictionaryImportControl : UserControl
{
    public DictionaryImportControl()
    {
        InitializeComponent();
    }
}
