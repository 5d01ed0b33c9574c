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
using System.Windows.Data;
using Cydevex.Extensions.WPF.TextEditor.Behaviors;
using Cydevex.JukeDoX4.Edit.DataGrid.Highlight;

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
        this.DataContextChanged += this.OnDataContextChanged;
    }

    private bool _behaviorsAttached;

    /// <summary>
    /// The behaviours are attached here, as the XAML has no Interaction.Behaviors to hold them, and
    /// only once the view model is there, so that the caret and selection reach it on attach.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
        if(this._behaviorsAttached || e.NewValue is not DataGridEditViewModel)
            return;

        this._behaviorsAttached = true;
        var selectionBinder = new TextSelectionBinder();
        BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.CaretProperty, new Binding("DataContext.Caret.Value") { Source = this, Mode = BindingMode.OneWayToSource });
        BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.SelectionProperty, new Binding("DataContext.Selection.Value") { Source = this, Mode = BindingMode.OneWayToSource });
        BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.CommunicatorProperty, new Binding("DataContext.TableSelector.Communicator") { Source = this });
        selectionBinder.Attach(this.TextEditor);

        var highlightBehavior = new DataGridHighlightBehavior();
        BindingOperations.SetBinding(highlightBehavior, DataGridHighlightBehavior.HighlightProperty, new Binding("DataContext.Highlight") { Source = this });
        highlightBehavior.Attach(this.DataGrid);
    }

    /// <summary>
    /// SelectedCells is no bindable property, so each change is handed to the view model.
    /// </summary>
    private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
        if(this.DataContext is DataGridEditViewModel viewModel)
            viewModel.SelectedCellsChanged.Execute(this.DataGrid.SelectedCells);
    }
}
