/*
 * WPF UserControl code-behind with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Auth.Online;

/// <summary>
/// OnlineCacheList.xaml の相互作用ロジック
/// </summary>
public partial class OnlineCacheList : UserControl
{
    public OnlineCacheList()
    {
        // Builds the visual tree before the control is shown.
        InitializeComponent();
    }
}
