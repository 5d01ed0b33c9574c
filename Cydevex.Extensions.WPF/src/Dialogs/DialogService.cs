/*
 * Shows a modal WPF window resolved from dependency injection together with its view model, then
 * hands the outcome to a callback. Each call first checks that it runs on the UI thread. It then
 * sets the view model as DataContext, sets the active window as owner and blocks in ShowDialog.
 * Once the window closes, it invokes the callback and then disposes the view model if it
 * implements IDisposable.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Extensions.WPF.Dialogs;

/// <summary>
/// ダイアログ表示サービス
/// </summary>
/// <remarks>
/// <para>コンストラクタインジェクションで DI することを前提にする。</para>
/// </remarks>
[Logging("StaticLogger", "_logger")]
public sealed class DialogService
{
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger("DialogService");

    [IgnoreDataMember]
    private readonly ILogger<DialogService> _logger = LogManager.CreateLogger<DialogService>();

    /// <summary>
    /// Supplies both the window and its view model on every ShowDialog call. Whether these are
    /// fresh instances depends on how they are registered.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// コンストラクタインジェクション用のコンストラクタ
    /// </summary>
    /// <param name="serviceProvider"></param>
    public DialogService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// ダイアログを表示してダイアログを閉じた時に確認する処理を設定する
    /// </summary>
    /// <param name="onClosed"></param>
    /// <typeparam name="TView"></typeparam>
    /// <typeparam name="TViewModel"></typeparam>
    public void ShowDialog<TView, TViewModel>(Action<bool?, TView, TViewModel>? onClosed = null) where TView : System.Windows.Window
        where TViewModel : INotifyPropertyChanged
    {
        var app = System.Windows.Application.Current ?? throw new InvalidOperationException();
        // VerifyAccess throws when called from a thread other than the application's dispatcher
        // thread, so a call from a background thread fails before any service is resolved.
        app.Dispatcher.VerifyAccess();

        // GetRequiredService throws if the type is not registered.
        var view = _serviceProvider.GetRequiredService<TView>();
        var viewModel = _serviceProvider.GetRequiredService<TViewModel>();
        view.DataContext = viewModel;
        view.Owner = ApplicationWindowHelper.GetActiveWindow(app);

        var result = view.ShowDialog();

        // The callback runs before disposal, so it can still read the view model. If the callback
        // throws, Dispose is not reached.
        onClosed?.Invoke(result, view, viewModel);
        (viewModel as IDisposable)?.Dispose();
    }

    /// <summary>
    /// ダイアログを表示する
    /// </summary>
    /// <param name="onClosed"></param>
    /// <typeparam name="TView">表示する画面の型</typeparam>
    /// <typeparam name="TViewModel">表示する画面に依存する ViewModel の型</typeparam>
    /// <typeparam name="TResult">表示した結果を利用する型</typeparam>
    /// <returns>表示した結果</returns>
    public TResult ShowDialog<TView, TViewModel, TResult>(Func<bool?, TView, TViewModel, TResult> onClosed)
        where TView : System.Windows.Window
        where TViewModel : INotifyPropertyChanged
    {
        var app = System.Windows.Application.Current ?? throw new InvalidOperationException();
        app.Dispatcher.VerifyAccess();

        var view = _serviceProvider.GetRequiredService<TView>();
        var viewModel = _serviceProvider.GetRequiredService<TViewModel>();
        view.DataContext = viewModel;
        view.Owner = ApplicationWindowHelper.GetActiveWindow(app);

        var result = view.ShowDialog();
        // The steps match the overload above, except that the callback is required and its return
        // value becomes the method's result.
        var selected = onClosed(result, view, viewModel);
        (viewModel as IDisposable)?.Dispose();

        return selected;
    }
}
