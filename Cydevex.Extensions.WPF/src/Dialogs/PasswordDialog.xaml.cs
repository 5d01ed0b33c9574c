/*
 * Code-behind for a modal password prompt. The OK and Cancel handlers set DialogResult and close
 * the window. The static ShowDialog builds the window, shows it modally and returns the entered
 * password only when OK was pressed.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.Dialogs
{
    public partial class PasswordDialog : Window
    {
        public PasswordDialog()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public static string ShowDialog(string title, string description)
        {
            var passwordDialog = new PasswordDialog
            {
                Title = title,
                DescriptionTextBox =
                {
                    Text = description
                }
            };

            // Pressing Cancel, or closing the window any other way, makes ShowDialog return
            // something other than true, so null is returned.
            if (passwordDialog.ShowDialog() == true) return passwordDialog.PasswordBox.Password;
            return null;
        }
    }
}
