/*
 * Modal password prompt: the constructor shows the title and description and focuses the password
 * box, and OK closes the dialog with a true result.
 */
using System.Windows;

namespace Cydevex.JukeDoX4.Documents.Interaction;

/// <summary>
/// PasswordDialog.xaml の相互作用ロジック
/// </summary>
public partial class PasswordDialog : Window
{
    public PasswordDialog(string title, string description)
    {
        InitializeComponent();
        Title = title;
        Description.Text = description;
        PasswordInput.Focus();
    }

    public string Password => PasswordInput.Password;

    private void OnOk(object sender, RoutedEventArgs e)
    {
        // On a window shown by ShowDialog, this closes it and makes ShowDialog return true, so
        // Password is read only after OK.
        DialogResult = true;
    }
}
