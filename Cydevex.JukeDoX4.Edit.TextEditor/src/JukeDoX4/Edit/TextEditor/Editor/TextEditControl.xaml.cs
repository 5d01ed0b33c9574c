using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cydevex.Extensions.WPF.TextEditor.Behaviors;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Editor
{
    /// <summary>
    /// テキスト編集のTextEditのユーザーコントロール
    /// </summary>
    public partial class TextEditControl : UserControl
    {
        /// <summary>
        /// <see cref="TextEditControl"/> を生成します
        /// </summary>
        public TextEditControl()
        {
            // Loads the XAML that creates the AvalonEdit editor named TextEditor.
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private bool _behaviorsAttached;

        /// <summary>
        /// The behaviours are attached here, as the XAML has no Interaction.Behaviors to hold them,
        /// and only once the view model is there, so that the caret and selection reach it on
        /// attach.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_behaviorsAttached || e.NewValue is not TextEditControlViewModel)
                return;

            _behaviorsAttached = true;
            var selectionBinder = new TextSelectionBinder();
            BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.CaretProperty, new Binding("DataContext.Caret.Value") { Source = this, Mode = BindingMode.OneWayToSource });
            BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.SelectionProperty, new Binding("DataContext.Selection.Value") { Source = this, Mode = BindingMode.OneWayToSource });
            BindingOperations.SetBinding(selectionBinder, TextSelectionBinder.CommunicatorProperty, new Binding("DataContext.ChapterSelector.Communicator") { Source = this });
            selectionBinder.Attach(TextEditor);

            var autoSelect = new AvalonEditSelectOnCaretMoveBehavior();
            BindingOperations.SetBinding(autoSelect, AvalonEditSelectOnCaretMoveBehavior.AutoSelectListProperty, new Binding("DataContext") { Source = this });
            BindingOperations.SetBinding(autoSelect, AvalonEditSelectOnCaretMoveBehavior.EnableAutoSelectProperty, new Binding("DataContext.SettingOwner.AutoSelectTag") { Source = this });
            autoSelect.Attach(TextEditor);
        }
    }
}
