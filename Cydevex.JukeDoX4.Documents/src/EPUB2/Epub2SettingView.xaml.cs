/*
 * Code-behind for the EPUB2 settings view; the constructor only builds the content defined in its
 * XAML.
 */
using System.Windows.Controls;
namespace Cydevex.JukeDoX4.Documents.EPUB2;

/// <summary>
/// Epub2SettingView.xaml の相互作用ロジック
/// </summary>
public partial class Epub2SettingView : UserControl
{
    public Epub2SettingView()
    {
        InitializeComponent();
    }
}
