/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.FS.Setting;

/// <summary>
/// FsVoiceFileControl.xaml の相互作用ロジック
/// </summary>
public partial class FsVoiceFileControl : UserControl
{
    public FsVoiceFileControl()
    {
        InitializeComponent();
    }
}
