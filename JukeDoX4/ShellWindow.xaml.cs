using System.Windows;

namespace Cydevex.JukeDoX4;

/// <summary>
/// モジュールが名前で指定する領域を持つメイン ウィンドウを表します。
/// </summary>
public partial class ShellWindow : Window
{
    public ShellWindow()
    {
        InitializeComponent();
    }
}
