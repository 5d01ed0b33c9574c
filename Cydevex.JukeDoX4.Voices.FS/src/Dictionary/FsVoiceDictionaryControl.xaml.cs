/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

/// <summary>
/// FsVoiceDictionaryControl.xaml の相互作用ロジック
/// </summary>
public partial class FsVoiceDictionaryControl : UserControl
{
    public FsVoiceDictionaryControl()
    {
        InitializeComponent();
    }
}
