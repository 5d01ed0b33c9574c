using System.Windows;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Cydevex.Extensions.WPF.Prism.Dialogs;

/// <summary>
/// Prism 框架的扩展对话框服务实现
/// 功能：
/// 1. 通过名称注册对话框视图
/// 2. 管理对话框生命周期（打开/关闭/回调）
/// 3. 支持模态/非模态对话框
/// </summary>
/// <remarks>
/// 注意：需要依赖注入容器和窗口管理能力
/// 建议用于复杂的对话框场景（多对话框/复杂回调）
/// </remarks>
public class DialogServiceEx : DialogService, IDialogServiceEx
{
    /// <summary>
    /// 窗口缓存字典，用于存储当前已打开的窗口实例
    /// </summary>
    private readonly Dictionary<string, IDialogWindow> _windowCache = new Dictionary<string, IDialogWindow>();

    /// <summary>
    /// 创建对话框服务实例
    /// </summary>
    /// <param name="containerExtension">依赖注入容器扩展</param>
    public DialogServiceEx(IContainerExtension containerExtension) : base(containerExtension)
    {
    }

    /// <summary>
    /// shows or activates a new window
    /// </summary>
    /// <param name="name">注册的对话框名称（例如 "UserEditDialog"）</param>
    /// <param name="parameters">传递给对话框的参数（可为 null）</param>
    /// <param name="callback">关闭时的回调（接收 DialogResult）</param>
    /// <param name="windowName">自定义窗口名称（可为 null）</param>
    /// <remarks>
    /// 示例：
    ///    dialogService.ShowOrActivate("Notify", p, r =>
    ///    {
    ///        var name = r.Parameters.GetValue<string>("name");
    ///        var age = r.Parameters.GetValue<string>("age");
    ///    });
    ///     
    ///    dialogService.ShowOrActivate("Notify", p, r =>
    ///    {
    ///        var name = r.Parameters.GetValue<string>("name") + " String New";
    ///        var age = r.Parameters.GetValue<string>("age");
    ///    }, "AA1");
    ///
    ///    dialogService.ShowOrActivate("Notify", p, r =>
    ///    {
    ///        var name = r.Parameters.GetValue<string>("name") + " String New1";
    ///        var age = r.Parameters.GetValue<string>("age");
    ///    }, "AA1");
    ///     
    ///    dialogService.ShowOrActivate("Notify", p, r =>
    ///    {
    ///        var name = r.Parameters.GetValue<string>("name") + " Struct";
    ///        var age = r.Parameters.GetValue<string>("age");
    ///    }, "AA");
    /// 
    /// </remarks>
    /// <exception cref="ArgumentNullException">当 name 为空时抛出</exception>
    public void ShowOrActivate(string name, IDialogParameters? parameters = null, Action<IDialogResult>? callback = null,
        string? windowName = null)
    {
        // A no-op callback replaces null so the base close handling can always invoke it.
        callback ??= _ => { };
        // Always opens the window as modeless; the null-forgiving parameters are replaced by an
        // empty set in ShowDialogInternalEx.
        ShowDialogInternalEx(name, parameters!, callback, false, windowName);
    }

    /// <summary>
    /// 内部对话框创建逻辑（处理非模态/模态对话框）
    /// </summary>
    private void ShowDialogInternalEx(string name, IDialogParameters parameters,
        Action<IDialogResult> callback, bool isModal, string? windowName = null)
    {
        parameters ??= new DialogParameters();

        //窗口缓存查找
        if (TryActivateExistsWindow(name))
        {
            return;
        }

        var dialogWindow = CreateDialogWindow(windowName);

        // The window is cached before its content is configured, so a repeated call made during
        // setup is turned into an activation instead of a second window.
        CacheDialogWindow(name, dialogWindow);

        ConfigureDialogWindowEvents(dialogWindow, callback);
        ConfigureDialogWindowContent(name, dialogWindow, parameters);
        ShowDialogWindow(dialogWindow, isModal);
    }

    private bool TryActivateExistsWindow(string name)
    {
        if (_windowCache.TryGetValue(name, out var dialogWindow))
        {
            if (dialogWindow is Window window)
            {
                window.Dispatcher.Invoke(() => window.Activate());
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 缓存对话框窗口
    /// </summary>
    /// <param name="name">对话框注册名称</param>
    /// <param name="dialogWindow">对话框窗口实例</param>
    private void CacheDialogWindow(string name, IDialogWindow? dialogWindow)
    {
        // Only real Window instances are cached, because removal depends on the Closed event; any
        // other IDialogWindow is never cached, so every call opens a new one.
        if (dialogWindow is Window window)
        {
            void OnWindowClosed(object? sender, EventArgs args)
            {
                _windowCache.Remove(name);
                window.Closed -= OnWindowClosed;
            }

            window.Closed += OnWindowClosed;

            // The indexer overwrites any earlier entry for the same name instead of throwing on a
            // duplicate key.
            _windowCache[name] = dialogWindow;
        }
    }
}
