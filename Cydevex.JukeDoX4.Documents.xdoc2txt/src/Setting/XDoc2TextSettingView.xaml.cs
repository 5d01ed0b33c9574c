/*
 * Code-behind for the xdoc2txt settings view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;


namespace Cydevex.JukeDoX4.Documents.xdoc2txt.Setting;


/// <summary>
/// XDoc2TextSettingView.xaml の相互作用ロジック
/// </summary>
public partial class XDoc2TextSettingView : UserControl
{
    /// <inheritdoc />
    public XDoc2TextSettingView()
    {
        InitializeComponent();
    }
}
