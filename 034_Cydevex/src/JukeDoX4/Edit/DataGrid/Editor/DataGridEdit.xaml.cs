using ICSharpCode.AvalonEdit.Document;
using Reactive.Bindings.Helpers;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;
using Reactive.Bindings.Extensions;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Editor;
/// <summary>
/// DataGridEdit.xaml の相互作用ロジック
/// </summary>
public partial class DataGridEdit : System.Windows.Controls.UserControl {
    /// <summary>
    /// InitializeComponent loads the markup and assigns the DataGrid and TextEditor fields, which
    /// are null before it runs.
    /// </summary>
    public DataGridEdit() {
        this.InitializeComponent();
    }
}
