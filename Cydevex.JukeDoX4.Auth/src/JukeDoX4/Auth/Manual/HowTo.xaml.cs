/*
 * Code-behind for the how-to manual view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Auth.Manual;

/// <summary>
/// HowTo.xaml の相互作用ロジック
/// </summary>
public partial class HowTo : UserControl
{
    public HowTo()
    {
        InitializeComponent();
    }
}
