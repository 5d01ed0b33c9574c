/*
 * WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Exports.Daisy.Dialog;

/// <summary>
/// DaisySave.xaml の相互作用ロジック
/// </summary>
public partial class DaisySave : UserControl {
    public DaisySave() => InitializeComponent();
}
