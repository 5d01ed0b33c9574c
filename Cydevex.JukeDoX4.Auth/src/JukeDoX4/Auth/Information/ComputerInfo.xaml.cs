/*
 * Code-behind for the computer information view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Auth.Information;

/// <summary>
/// ComputerInfo.xaml の相互作用ロジック
/// </summary>
public partial class ComputerInfo : UserControl
{
    public ComputerInfo()
    {
        InitializeComponent();
    }
}
