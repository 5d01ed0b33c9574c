/*
 * Code-behind for the EPUB3 settings view; the constructor only builds the content defined in its
 * XAML.
 */
using System.Windows.Controls;
namespace Cydevex.JukeDoX4.Documents.EPUB3;

/// <summary>
/// Epub3SettingView.xaml の相互作用ロジック
/// </summary>
public partial class Epub3SettingView : UserControl
{
    public Epub3SettingView()
    {
        InitializeComponent();
    }
}
