/*
 * Code-behind for the settings view; its only step is loading the XAML through
 * `InitializeComponent`.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Setting;

/// <summary>
/// TextEditSettingControl.xaml の相互作用ロジック
/// </summary>
public partial class TextEditSettingControl : UserControl
{
    public TextEditSettingControl()
    {
        this.InitializeComponent();
    }
}
