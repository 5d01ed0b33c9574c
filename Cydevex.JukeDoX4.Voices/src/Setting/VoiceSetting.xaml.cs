/*
 * Code-behind for the voice settings user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Setting;

public partial class VoiceSetting : UserControl
{
  public VoiceSetting()
  {
    InitializeComponent();
  }
}
