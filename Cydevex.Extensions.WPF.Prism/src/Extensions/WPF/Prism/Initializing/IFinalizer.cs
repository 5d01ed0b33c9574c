using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Prism.Initializing;

/// <summary>
/// 定义应用程序退出阶段执行收尾逻辑的接口。任何实现了该接口的类，均可在主窗口关闭或应用程序退出事件中被调用，用于资源释放、保存设置等清理任务。
/// </summary>
public interface IFinalizer
{
    /// <summary>
    /// 判断当前的容器实例是否可以在应用程序退出时进行收尾操作（资源释放、设置保存等）。
    /// </summary>
    /// <param name="containerProvider">用于解析依赖关系的容器实例。</param>
    /// <returns>返回 true，则应用程序执行收尾方法 Finalize；否则跳过该实例。</returns>
    bool CanFinalize(IContainerProvider containerProvider);

    /// <summary>
    /// 当应用程序退出时调用的收尾方法。用于执行如保存配置、释放资源等清理操作。
    /// </summary>
    /// <param name="containerProvider">用于解析依赖关系的容器实例。</param>
    void Finalize(IContainerProvider containerProvider);
}
