/*
 * Code-behind for the voice list control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Information;

public partial class VoiceListControl : UserControl
{
    public VoiceListControl()
    {
        InitializeComponent();
    }
}
