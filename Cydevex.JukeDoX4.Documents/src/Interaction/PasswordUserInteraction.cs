using System.Windows;
using Cydevex.Documents.DataModel.Loading;

namespace Cydevex.JukeDoX4.Documents.Interaction;

/// <summary>
/// 暗号化された文書のパスワードを入力するダイアログ
/// </summary>
public sealed class PasswordUserInteraction : IPasswordUserInteraction
{
    /// <summary>
    /// Loaders run off the UI thread, so the dialog is shown through the application's
    /// dispatcher. A cancelled dialog returns null.
    /// </summary>
    public string GetPassword(string title, string description)
    {
        return Application.Current.Dispatcher.Invoke(() =>
        {
            var dialog = new PasswordDialog(title, description)
            {
                Owner = Application.Current.MainWindow,
            };
            return dialog.ShowDialog() == true ? dialog.Password : null;
        })!;
    }
}
