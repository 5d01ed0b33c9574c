/*
 * WPF user control defined entirely by its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Mute;

public partial class MuteDictionaryControl : UserControl
{
    public MuteDictionaryControl()
    {
        // Builds the XAML-declared element tree.
        InitializeComponent();
    }
}
