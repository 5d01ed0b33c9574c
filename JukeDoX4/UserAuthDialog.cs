/*
 * Opens the setting window as a modal dialog owned by the main window, with the given page already
 * selected.
 */
using System.Windows;
using Cydevex.JukeDoX.Auth;
using Prism.Ioc;

namespace Cydevex.JukeDoX4;

/// <summary>
/// ユーザー認証の画面を開いた状態で設定ウィンドウを表示します。
/// </summary>
public sealed class UserAuthDialog : IUserAuthDialog
{
    private readonly IContainerProvider _containerProvider;

    public UserAuthDialog(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
    }

    /// <inheritdoc/>
    public void ShowUserAuthDialog(string navigateTarget)
    {
        var window = _containerProvider.Resolve<SettingWindow>();
        window.Owner = Application.Current.MainWindow;
        // Setting the selection raises OnPageSelected, which creates the page's view before the
        // window is shown.
        window.Navigate(navigateTarget);
        window.ShowDialog();
    }
}
