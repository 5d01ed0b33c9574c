/*
 * Code-behind for a WPF user control whose only logic is building its markup in the constructor.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Documents.Text;

public partial class TextSettingView : UserControl
{
    public TextSettingView()
    {
        // Loads the markup.
        InitializeComponent();
    }
}
