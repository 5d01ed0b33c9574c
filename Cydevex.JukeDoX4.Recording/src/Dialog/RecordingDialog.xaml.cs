/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Recording.Dialog;

/// <summary>
/// RecordingDialog.xaml の相互作用ロジック
/// </summary>
public partial class RecordingDialog : UserControl
{
    public RecordingDialog()
    {
        InitializeComponent();
    }
}
