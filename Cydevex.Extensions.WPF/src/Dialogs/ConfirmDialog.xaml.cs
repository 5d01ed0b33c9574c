using System.Windows;

namespace Cydevex.Extensions.WPF.Dialogs
{
    public partial class ConfirmDialog : Window
    {
        /// <summary>
        /// Stays null when the window is closed without a button.
        /// </summary>
        private bool? _result;

        public ConfirmDialog()
        {
            InitializeComponent();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            _result = true;
            Close();
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            _result = false;
            Close();
        }

        /// <summary>
        /// Shows the message and its detail with Yes and No. Returns true for Yes, false for No or
        /// Escape, and null when the window is closed.
        /// </summary>
        public static bool? ShowDialog(string title, string message, string detail)
        {
            var confirmDialog = new ConfirmDialog
            {
                Title = title,
                Owner = ApplicationWindowHelper.GetActiveWindow(),
                MessageTextBlock =
                {
                    Text = message
                },
                DetailTextBox =
                {
                    Text = detail
                }
            };

            confirmDialog.ShowDialog();
            return confirmDialog._result;
        }
    }
}
