/*
 * Code-behind for the player settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Playback.Setting;

public partial class PlayerSettingView : UserControl
{
    public PlayerSettingView() => InitializeComponent();
}
