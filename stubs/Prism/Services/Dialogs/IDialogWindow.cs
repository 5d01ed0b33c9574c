// Stands in for Prism 8.1 (Prism.Services.Dialogs.IDialogWindow and DialogWindow): the window that
// hosts a dialog's content. Its title follows the Title of the dialog's view model.
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Prism.Services.Dialogs;

public interface IDialogWindow
{
    void Close();

    void Show();

    bool? ShowDialog();

    object Content { get; set; }

    Window Owner { get; set; }

    object DataContext { get; set; }

    event RoutedEventHandler Loaded;

    event EventHandler Closed;

    event CancelEventHandler Closing;

    IDialogResult Result { get; set; }

    Style Style { get; set; }
}

public class DialogWindow : Window, IDialogWindow
{
    public DialogWindow()
    {
        SetBinding(TitleProperty, new Binding(nameof(IDialogAware.Title)));
    }

    public IDialogResult Result { get; set; }
}
