/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Documents.FileList;

public partial class FileList : UserControl
{
    public FileList()
    {
        InitializeComponent();
    }
}
