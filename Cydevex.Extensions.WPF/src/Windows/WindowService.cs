/*
 * Opens WPF windows whose view and view model come from a new dependency-injection scope, sets the
 * view model as DataContext, and picks the active or main window as owner. ShowWindow shows a
 * modeless window and leaves the close callback and scope disposal to the Closed event. ShowDialog
 * blocks until the dialog closes and then runs them in line. The Async variants marshal these
 * calls onto the application dispatcher, while the synchronous ones must be called on the UI
 * thread.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Extensions.WPF.Windows;

/// <summary>
/// ウィンドウサービスクラス
/// </summary>
[Logging("StaticLogger", "_logger")]
public class WindowService
{
    /// <summary>
    /// Both loggers carry IgnoreDataMember, so data-contract serialization skips them.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(WindowService));

    [IgnoreDataMember]
    private readonly ILogger<WindowService> _logger = LogManager.CreateLogger<WindowService>();

    /// <summary>
    /// Root container from which each opened window gets its own scope.
    /// </summary>
    private readonly ServiceProvider _serviceProvider;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public WindowService(ServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// ウィンドウを開くメソッド
    /// </summary>
    public async Task ShowWindowAsync<TView, TViewModel>(Action<TView, TViewModel>? onClosed = null, ParentWindow parent = ParentWindow.ActiveWindow)
        where TView : Window where TViewModel : class =>
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            // The returned task completes once the window has been shown, not when it closes.
            ShowWindow(onClosed, parent);
        });
    
    /// <summary>
    /// ウィンドウを開くメソッド
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public void ShowWindow<TView, TViewModel>(Action<TView, TViewModel>? action, ParentWindow parent)
        where TView : Window where TViewModel : class
    {
        
        var app = Application.Current;
        if (app is null)
        {
            _logger.OnError()?.LogError("app is null");
            throw new InvalidOperationException();
        }
        // VerifyAccess throws InvalidOperationException on any thread other than the dispatcher's.
        app.Dispatcher.VerifyAccess();

        try
        {
            // ウィンドウとViewModelを取得
            // Resolved in a scope of their own, so closing disposes only what this window was
            // given; a shared singleton view model stays with the container.
            var scope = _serviceProvider.CreateScope();
            // GetRequiredService throws when TView or TViewModel is not registered; the catch
            // below logs that and rethrows it.
            var view = scope.ServiceProvider.GetRequiredService<TView>();
            // Both come from the same scope, so a scoped registration they share is one instance.
            var viewModel = scope.ServiceProvider.GetRequiredService<TViewModel>();

            // ウィンドウのDataContextにViewModelをバインド
            view.DataContext = viewModel;

            // 親ウィンドウを設定
            view.Owner = parent switch
            {
                ParentWindow.ActiveWindow => ApplicationWindowHelper.GetActiveWindow(app) ?? app.MainWindow,
                ParentWindow.MainWindow => app.MainWindow,
                _ => ApplicationWindowHelper.GetActiveWindow(app) ?? app.MainWindow
            };

            void Closed(object? sender, EventArgs e)
            {
                // Unsubscribing first makes the handler run once, and the callback sees the view
                // and view model before the scope is disposed.
                view.Closed -= Closed;
                action?.Invoke(view, viewModel);
                // Disposing the scope disposes the disposable instances it created, so the view
                // model must not be used after this.
                scope.Dispose();
            }

            // Subscribed before Show so that closing is always seen by this handler.
            view.Closed += Closed;

            // ウィンドウを表示
            view.Show();
        }
        catch (Exception e)
        {
            _logger.OnError()
                ?.LogError(e, $"Failed open window. View = {typeof(TView)}. ViewModel = {typeof(TViewModel)}");
            // throw; rethrows the original exception with its stack trace after logging.
            throw;
        }
    }
    
    /// <summary>
    /// ウィンドウを開くメソッド
    /// </summary>
    public async Task<bool?> ShowDialogAsync<TView, TViewModel>(Action<TView, TViewModel>? configure, Action<TView, TViewModel>? onClosed, ParentWindow parent = ParentWindow.ActiveWindow)
        where TView : Window where TViewModel : class => await Application.Current.Dispatcher.InvokeAsync(() => ShowDialog(configure, onClosed, parent));

    /// <summary>
    /// ウィンドウを開くメソッド
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public bool? ShowDialog<TView, TViewModel>(Action<TView, TViewModel>? configure, Action<TView, TViewModel>? onClosed, ParentWindow parent)
        where TView : Window where TViewModel : class
    {
        var app = Application.Current;
        if (app is null)
        {
            _logger.OnError()?.LogError("app is null");
            throw new InvalidOperationException();
        }
        // As in ShowWindow, direct callers must already be on the UI thread.
        app.Dispatcher.VerifyAccess();
        
        try
        {
            // ウィンドウとViewModelを取得
            // Resolved in a scope of their own, so closing disposes only what this window was
            // given; a shared singleton view model stays with the container.
            var scope = _serviceProvider.CreateScope();
            var view = scope.ServiceProvider.GetRequiredService<TView>();
            var viewModel = scope.ServiceProvider.GetRequiredService<TViewModel>();

            // ウィンドウのDataContextにViewModelをバインド
            view.DataContext = viewModel;

            // 親ウィンドウを設定
            view.Owner = parent switch
            {
                ParentWindow.ActiveWindow => ApplicationWindowHelper.GetActiveWindow(app) ?? app.MainWindow,
                ParentWindow.MainWindow => app.MainWindow ?? ApplicationWindowHelper.GetActiveWindow(app),
                _ => ApplicationWindowHelper.GetActiveWindow(app) ?? app.MainWindow
            };

            // configure runs after DataContext and Owner are set and before the dialog opens.
            // Unlike ShowWindow, choosing MainWindow here falls back to the active window when
            // there is no main window.
            configure?.Invoke(view, viewModel);
            
            // ウィンドウを表示
            var ret = view.ShowDialog();
            
            // ShowDialog has returned, so the dialog is closed; onClosed still gets the view and
            // view model before the scope disposes them.
            onClosed?.Invoke(view, viewModel);
            scope.Dispose();

            // The window's dialog result is passed back unchanged, also through ShowDialogAsync.
            return ret;
        }
        catch (Exception e)
        {
            _logger.OnError()
                ?.LogError(e, $"Failed open window. View = {typeof(TView)}. ViewModel = {typeof(TViewModel)}");
            throw;
        }
    }
}
