/*
 * WPF UserControl code-behind whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Auth.Online;

/// <summary>
/// OnlineActivation.xaml の相互作用ロジック
/// </summary>
public partial class OnlineActivation : UserControl
{
    public OnlineActivation()
    {
        // Builds the control's visual tree from the XAML markup.
        InitializeComponent();
    }
}
