/*
 * Code-behind whose constructor only loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Documents.PDF;

public partial class PdfSettingView : UserControl
{
    public PdfSettingView()
    {
        InitializeComponent();
    }
}
