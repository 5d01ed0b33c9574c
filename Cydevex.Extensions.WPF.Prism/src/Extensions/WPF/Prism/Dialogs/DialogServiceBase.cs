/*
 * An abstract base that builds a dialog from a fixed UserControl type and view model type, with
 * virtual hooks for creating the window and content. Initialize wires window events to the view
 * model, binds content and view model, sets style and owner, records the window in WindowCache and
 * raises OnDialogOpened; showing the window is left to the caller. A window stays in WindowCache
 * until its Closed event, and TryActivateExistsWindow uses the cache to bring an open window
 * forward. On close the view model is notified and, if it is disposable, disposed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Cydevex.Extensions.WPF.Prism.Dialogs;

/// <summary>
/// 对话框服务的抽象基类，成功支持基于特定视图类型和视图模型类型的对话框创建和管理。
/// 负责对话框窗口的创建、配置、内容初始化和生命周期事件处理等通用功能。
/// </summary>
/// <typeparam name="TDialogContent">对话框中嵌入的 UserControl 类型。</typeparam>
/// <typeparam name="TDialogContentViewModel">视图模型类型，必须实现 IDialogAware 接口。</typeparam>
public abstract class DialogServiceBase<TDialogContent, TDialogContentViewModel>
    where TDialogContent : UserControl, new()
    where TDialogContentViewModel : class, IDialogAware
{
    /// <summary>
    /// 用于缓存已打开窗口的集合，避免重复创建相同窗口实例
    /// </summary>
    protected readonly HashSet<IDialogWindow> WindowCache = new HashSet<IDialogWindow>();

    /// <summary>
    /// 初始化一个新的对话框服务基类实例。
    /// </summary>
    /// <param name="containerExtension">IoC 容器扩展，用于解析依赖项。</param>
    protected DialogServiceBase(IContainerExtension containerExtension)
    {
        ContainerExtension = containerExtension;
    }

    /// <summary>
    /// 获取 IoC 容器扩展，用于解析依赖项。
    /// </summary>
    protected IContainerExtension ContainerExtension { get; }

    /// <summary>
    /// 创建对话框窗口实例。
    /// 默认实现从依赖注入容器中解析 IDialogWindow，派生类可重写以提供自定义行为。
    /// </summary>
    /// <returns>返回一个 IDialogWindow 实例。</returns>
    protected virtual IDialogWindow CreateDialogWindow()
    {
        // Returns whatever the container resolves for IDialogWindow, so the window's lifetime
        // follows that registration.
        return ContainerExtension.Resolve<IDialogWindow>();
    }

    /// <summary>
    /// 创建对话框内容实例。
    /// 默认实现通过反射调用 TDialogContent 的无参构造函数创建实例。
    /// </summary>
    /// <returns>返回一个 TDialogContent 实例。</returns>
    protected virtual TDialogContent CreateDialogContent()
    {
        return new TDialogContent();
    }

    /// <summary>
    /// 初始化并配置对话框窗口和内容。
    /// 包括设置窗口事件处理、内容数据上下文以及窗口样式和所有者等。
    /// </summary>
    /// <param name="window">当前对话框窗口实例。</param>
    /// <param name="content">对话框内容实例。</param>
    /// <param name="viewModel">与当前对话框关联的视图模型实例。</param>
    protected virtual void Initialize(IDialogWindow window, TDialogContent content,
        TDialogContentViewModel viewModel)
    {
        // The order matters: handlers are attached first, and the window is cached before
        // OnDialogOpened, so TryActivateExistsWindow already counts it while the view model
        // initializes.
        ConfigureDialogWindowEvents(window, viewModel);
        InitializeDialogContent(content, viewModel);
        InitializeDialogWindowContent(window, content, viewModel);
        CacheDialogWindow(window);
        OnDialogOpened(window, content, viewModel);
    }

    /// <summary>
    /// 查找已缓存的窗口，如果找到则激活窗口并返回 true。
    /// </summary>
    protected bool TryActivateExistsWindow()
    {
        // Any cached window counts. For example, with one open window Count is 1, so that entry is
        // activated on its dispatcher thread and true is returned; true is also returned if the
        // entry is not a WPF Window.
        if (WindowCache.Count > 0)
        {
            var existsWindow = WindowCache.FirstOrDefault();
            if (existsWindow is Window window)
            {
                window.Dispatcher.Invoke(() => window.Activate());
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 将对话框窗口加入缓存，并在窗口关闭时将其从缓存中移除。
    /// </summary>
    /// <param name="dialogWindow">对话框窗口实例。</param>
    protected void CacheDialogWindow(IDialogWindow dialogWindow)
    {
        if (dialogWindow is not null)
        {
            var window = dialogWindow;

            // Removes this window from the set and detaches itself, so the cache entry lasts only
            // while the window is open.
            void OnWindowClosed(object? sender, EventArgs args)
            {
                WindowCache.Remove(window);
                window.Closed -= OnWindowClosed;
            }

            window.Closed += OnWindowClosed;
            WindowCache.Add(dialogWindow);
        }
    }

    /// <summary>
    /// 根据传入的视图模型配置窗口生命周期事件（例如 Loaded、Closing 和 Closed），管理窗口关闭流程。
    /// </summary>
    /// <param name="dialogWindow">对话框窗口实例。</param>
    /// <param name="viewModel">视图模型实例。</param>
    protected static void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, TDialogContentViewModel viewModel)
    {
        // Records the view model's result on the window and closes it; the close still goes
        // through OnClosing and can be vetoed.
        void OnRequestClose(IDialogResult o)
        {
            dialogWindow.Result = o;
            dialogWindow.Close();
        }

        // Subscribes RequestClose only after the window loads, and removes itself so that repeated
        // Loaded events add nothing.
        void OnLoaded(object? sender, RoutedEventArgs e)
        {
            dialogWindow.Loaded -= OnLoaded;
            viewModel.RequestClose += OnRequestClose;
        }

        void OnClosing(object? sender, CancelEventArgs e)
        {
            // If CanCloseDialog returns false, the close is cancelled and the window stays open
            // with all its handlers in place.
            if (!viewModel.CanCloseDialog())
            {
                e.Cancel = true;
            }
        }

        // Detaches the Closed, Closing and RequestClose handlers, tells the view model the dialog
        // closed, then ensures Result is non-null.
        void OnClosed(object? sender, EventArgs e)
        {
            dialogWindow.Closed -= OnClosed;
            dialogWindow.Closing -= OnClosing;
            viewModel.RequestClose -= OnRequestClose;
            viewModel.OnDialogClosed();
            dialogWindow.Result ??= new DialogResult();

            // Only DataContext is cleared here; Content keeps the user control.
            dialogWindow.DataContext = null;

            // Disposal comes last, after OnDialogClosed and the Result default, so the view model
            // is still intact while it is being notified.
            if (viewModel is IDisposable disposableViewModel)
            {
                disposableViewModel.Dispose();
            }
        }

        dialogWindow.Loaded += OnLoaded;
        dialogWindow.Closing += OnClosing;
        dialogWindow.Closed += OnClosed;
    }

    /// <summary>
    /// 初始化对话框内容：将传入的视图模型赋值给指定内容的数据上下文。
    /// </summary>
    /// <param name="content">对话框内容视图。</param>
    /// <param name="viewModel">视图模型实例。</param>
    protected static void InitializeDialogContent(TDialogContent content, TDialogContentViewModel viewModel)
    {
        content.DataContext = viewModel;
    }

    /// <summary>
    /// 初始化对话框窗口的内容：将内容、数据上下文、样式以及 Owner 设置到对话框窗口中。
    /// </summary>
    /// <param name="dialogWindow">对话框窗口实例。</param>
    /// <param name="content">对话框内容实例。</param>
    /// <param name="viewModel">视图模型实例。</param>
    protected static void InitializeDialogWindowContent(IDialogWindow dialogWindow, TDialogContent content,
        TDialogContentViewModel viewModel)
    {
        // A style attached to the content through Dialog replaces the window's style; without one,
        // the window's style is left unchanged.
        var style = Dialog.GetWindowStyle(content);
        if (style is not null)
            dialogWindow.Style = style;
        dialogWindow.Content = content;
        dialogWindow.DataContext = viewModel;
        // An owner already set is kept. Otherwise the owner is the first active application window
        // other than the dialog itself, or null if there is none.
        if (dialogWindow.Owner is null)
        {
            dialogWindow.Owner = Application.Current?.Windows.OfType<Window>()
                .FirstOrDefault(x => x.IsActive && x != dialogWindow);
        }
    }

    /// <summary>
    /// 在对话框打开时执行额外逻辑，调用视图模型的初始化方法。
    /// </summary>
    /// <param name="window">对话框窗口实例。</param>
    /// <param name="content">对话框内容实例。</param>
    /// <param name="viewModelDialogAware">视图模型实例，实现了 IDialogAware 接口。</param>
    protected static void OnDialogOpened(IDialogWindow window, TDialogContent content,
        IDialogAware viewModelDialogAware)
    {
        // Passes an empty DialogParameters, so the view model gets no caller data on this path.
        viewModelDialogAware.OnDialogOpened(new DialogParameters());
    }
}
