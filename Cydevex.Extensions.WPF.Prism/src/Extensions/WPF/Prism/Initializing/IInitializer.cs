using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Prism.Initializing;

/// <summary>
/// 定义一个初始化程序的接口，该接口用于在应用程序加载过程中执行预处理和后处理操作。
/// 初始化是由应用程序自动调用，应用程序在显示集合中的第一个窗口之前调用 InitializeBeforeShowMainWindow 方法， 之后该程序调用 InitializeAfterShowMainWindow 方法。
/// 此接口的实现类可以通过依赖注入获取必要的依赖项，以执行特定的初始化逻辑。
/// </summary>
public interface IInitializer
{
    /// <summary>
    /// 在显示主窗口之前，该接口用于初始化配置需初始化的单例。
    /// </summary>
    /// <param name="containerProvider">依赖注入容器，用于解析实例的依赖项。</param>
    void InitializeBeforeShowMainWindow(IContainerProvider containerProvider);

    /// <summary>
    /// 在主窗口显示之后，该接口用于初始化与界面交互相关的操作，如加载关联的视图，这时已经进入主程序的界面。
    /// </summary>
    /// <param name="containerProvider">依赖注入容器，用于解析实例的依赖项。</param>
    void InitializeAfterShowMainWindow(IContainerProvider containerProvider);
}
