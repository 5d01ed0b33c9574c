using System.Windows;
using Cydevex.Documents.DataModel.Loading;

namespace Cydevex.JukeDoX4.Documents.Interaction;

/// <summary>
/// 文書の読み込みをやり直すかどうかを確認するダイアログ
/// </summary>
public sealed class RetryUserInteraction : IRetryUserInteraction
{
    /// <summary>
    /// Loaders run off the UI thread, so the message box is shown through the application's
    /// dispatcher.
    /// </summary>
    public bool Retry(string message)
    {
        return Application.Current.Dispatcher.Invoke(() =>
            MessageBox.Show(message, "確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
    }
}
