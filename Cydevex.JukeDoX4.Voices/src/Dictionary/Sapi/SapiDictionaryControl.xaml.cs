/*
 * Code-behind for the SAPI dictionary control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Sapi;

public partial class SapiDictionaryControl : UserControl
{
    public SapiDictionaryControl()
    {
        InitializeComponent();
    }
}
