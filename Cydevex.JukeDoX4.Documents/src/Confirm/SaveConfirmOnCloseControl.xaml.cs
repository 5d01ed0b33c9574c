/*
 * Code-behind for the close-time save confirmation dialog's view.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Documents.Confirm;

public partial class SaveConfirmOnCloseControl : UserControl
{
    public SaveConfirmOnCloseControl()
    {
        InitializeComponent();
    }
}
