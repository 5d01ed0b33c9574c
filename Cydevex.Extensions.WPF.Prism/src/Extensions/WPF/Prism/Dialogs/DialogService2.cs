/*
 * Shows a modal WPF dialog whose view is a new UserControl and whose view model comes from a
 * caller factory, then returns a value read from that view model. ShowDialog wires window events,
 * binds content and view model, sets style and owner, raises OnDialogOpened and blocks on the
 * window. Afterwards it runs the closed callback and disposes the view model. Any failure is
 * logged and rethrown.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.WPF.Prism.Dialogs;

[Logging("StaticLogger", "_logger")]
public static partial class DialogService2
{
    /// <summary>
    /// 获取用于执行静态操作（如显示弹窗）的日志记录器实例。
    /// </summary>
    [IgnoreDataMember]
    static readonly ILogger StaticLogger = LogManager.CreateLogger("DialogService2");

    /// <summary>
    /// 显示对话框。
    /// 此方法创建一个窗口，并根据传入的用户控件和工厂方法构建 ViewModel，
    /// 最后将结果值通过回调函数返回。
    /// 注：这种方式可以实现灵活的对话框管理，并避免了直接依赖接口类型，
    /// 适用于需要动态创建视图和视图模型的场景。
    /// </summary>
    /// <typeparam name="TResult">对话框最终返回的结果类型</typeparam>
    /// <typeparam name="TDialogContent">对话框中使用的 UserControl 类型</typeparam>
    /// <typeparam name="TDialogContentViewModel">与对话框相关联的 ViewModel，需实现 IDialogAware 接口</typeparam>
    /// <param name="containerExtension">IoC 容器扩展，用于解析依赖并创建实例</param>
    /// <param name="createContentViewModel">用于根据容器提供的依赖创建对话框内容 ViewModel 的工厂方法</param>
    /// <param name="getResult">用于从关闭后的 ViewModel 中获取最终结果的回调函数</param>
    /// <param name="closed">
    /// 可选回调，在对话框关闭后
    /// </param>
    /// <returns>根据对话框交互返回的结果</returns>
    public static TResult ShowDialog<TResult, TDialogContent, TDialogContentViewModel>(
        this IContainerExtension containerExtension,
        Func<IContainerExtension, TDialogContentViewModel> createContentViewModel,
        Func<TDialogContentViewModel, TResult> getResult,
        Action<TDialogContentViewModel>? closed)
        where TDialogContent : UserControl, new()
        where TDialogContentViewModel : IDialogAware
    {
        // This try also covers setup, so an exception from Resolve, the content constructor or the
        // factory is logged and rethrown with its original stack by the bare throw.
        try
        {
            var dialogWindow = containerExtension.Resolve<IDialogWindow>();
            var dialogContent = new TDialogContent();
            var viewModel = createContentViewModel(containerExtension);

            // The inner try opens only after the view model exists, so the finally block always
            // has an instance to pass to closed and to dispose.
            try
            {
                ConfigureDialogWindowEvents(dialogWindow, viewModel);
                InitializeDialogContent(dialogContent, viewModel);
                InitializeDialogWindowContent(dialogWindow, dialogContent, viewModel);
                OnDialogOpened(dialogWindow, dialogContent, viewModel);

                // ShowDialog blocks until the window closes; by then OnClosed has run, so
                // getResult reads a view model that has already had OnDialogClosed called; a view
                // model that is IDisposable is disposed only after the closed callback has run.
                dialogWindow.ShowDialog();

                return getResult(viewModel);
            }
            finally
            {
                try
                {
                    // Runs whether ShowDialog and getResult returned or threw.
                    closed?.Invoke(viewModel);
                }
                finally
                {
                    // This nested finally means disposal still happens if the closed callback
                    // throws.
                    if (viewModel is IDisposable disposableViewModel)
                    {
                        disposableViewModel.Dispose();
                    }
                }
            }
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
            throw;
        }
    }

    private static void ConfigureDialogWindowEvents<TDialogContentViewModel>(
        IDialogWindow dialogWindow, TDialogContentViewModel viewModel)
        where TDialogContentViewModel : IDialogAware
    {
        // Stores the view model's result on the window and closes it; the close still passes
        // through OnClosing, so CanCloseDialog can veto it.
        void OnRequestClose(IDialogResult o)
        {
            dialogWindow.Result = o;
            dialogWindow.Close();
        }

        // RequestClose is subscribed only once the window has loaded, and this handler removes
        // itself so that a later Loaded adds no duplicate subscription.
        void OnLoaded(object? sender, RoutedEventArgs e)
        {
            dialogWindow.Loaded -= OnLoaded;
            viewModel.RequestClose += OnRequestClose;
        }

        // When CanCloseDialog returns false, Cancel is set and the window stays open with its
        // handlers still attached.
        void OnClosing(object? sender, CancelEventArgs e)
        {
            if (!viewModel.CanCloseDialog())
            {
                e.Cancel = true;
            }
        }

        // Removes the Closed, Closing and RequestClose handlers so the window stops calling into
        // the view model, then notifies the view model.
        void OnClosed(object? sender, EventArgs e)
        {
            dialogWindow.Closed -= OnClosed;
            dialogWindow.Closing -= OnClosing;
            viewModel.RequestClose -= OnRequestClose;
            viewModel.OnDialogClosed();
            // A window closed other than through RequestClose gets an empty DialogResult, so
            // Result is non-null after closing.
            dialogWindow.Result ??= new DialogResult();

            // Clearing DataContext and Content drops the window's references to the view model and
            // the user control.
            dialogWindow.DataContext = null;
            dialogWindow.Content = null;
        }

        dialogWindow.Loaded += OnLoaded;
        dialogWindow.Closing += OnClosing;
        dialogWindow.Closed += OnClosed;
    }

    private static void InitializeDialogContent<TDialogContent, TDialogContentViewModel>(
        TDialogContent content, TDialogContentViewModel viewModel)
        where TDialogContent : UserControl
    {
        content.DataContext = viewModel;
    }


    private static void InitializeDialogWindowContent<TDialogContent, TDialogContentViewModel>(
        IDialogWindow dialogWindow, TDialogContent content, TDialogContentViewModel viewModel)
        where TDialogContent : UserControl
    {
        var style = Dialog.GetWindowStyle(content);
        if (style is not null)
            dialogWindow.Style = style;
        dialogWindow.Content = content;
        dialogWindow.DataContext = viewModel;
        // An owner already set on the window is kept. Otherwise the first active window of the
        // running application is used, or null when there is no Application or no window is
        // active.
        if (dialogWindow.Owner is null)
        {
            dialogWindow.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
        }
    }

    private static void OnDialogOpened<TDialogContent>(IDialogWindow window, TDialogContent content,
        IDialogAware viewModelDialogAware)
    {
        // The view model receives an empty DialogParameters, since this path takes no caller
        // parameters.
        viewModelDialogAware.OnDialogOpened(new DialogParameters());
    }
}
