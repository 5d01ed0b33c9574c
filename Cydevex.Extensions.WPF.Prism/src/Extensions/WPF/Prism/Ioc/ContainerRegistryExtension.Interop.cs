/*
 * Bridges Prism's container and Microsoft.Extensions.DependencyInjection in both directions. One
 * extension exposes the Prism container as an IServiceProvider through ServiceProviderProxy. The
 * other lets code fill a ServiceCollection and copies those registrations into the DryIoc
 * container behind the Prism registry.
 */
using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Prism.Ioc
{
    public static class ContainerProviderInteropExtension
    {
        /// <summary>
        /// 提供给其他容器注入 Microsoft Container 的容器对象。
        /// </summary>
        public static global::Prism.Ioc.IContainerRegistry RegisterServiceProviderInterop(this global::Prism.Ioc.IContainerRegistry containerRegistry)
        {
            // Singleton lifetime, so every consumer of IServiceProvider shares one proxy, which is
            // handed the IContainerProvider through its constructor.
            containerRegistry.RegisterSingleton<global::System.IServiceProvider, ServiceProviderProxy>();
            return containerRegistry;
        }
    }

    public static class ContainerRegistryInteropExtension
    {
        /// <summary>
        /// 应用程序容器应当添加所有的应用程序依赖服务。
        /// </summary>
        public static TContainerRegistry ServiceCollection<TContainerRegistry>(this TContainerRegistry containerRegistry, global::System.Action<global::Microsoft.Extensions.DependencyInjection.ServiceCollection> action) where TContainerRegistry : global::Prism.Ioc.IContainerRegistry
        {
            // The collection is local, so only what the action adds before it returns reaches the
            // container.
            var collection = new global::Microsoft.Extensions.DependencyInjection.ServiceCollection();
            action(collection);
            // Needs a DryIoc-backed registry, since the services are populated into the container
            // that GetContainer returns.
            global::DryIoc.Microsoft.DependencyInjection.DryIocAdapter.Populate(global::Prism.DryIoc.PrismIocExtensions.GetContainer(containerRegistry), collection);
            return containerRegistry;
        }
    }
}
