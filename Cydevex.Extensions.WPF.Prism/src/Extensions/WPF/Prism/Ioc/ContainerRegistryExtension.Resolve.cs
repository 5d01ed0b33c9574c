/*
 * Resolves a service only when the provider reports it registered and returns default otherwise,
 * instead of throwing.
 */
using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Prism.Ioc
{
    public static class ContainerProviderExtension
    {
        public static T TryResolve<T>(this global::Prism.Ioc.IContainerProvider provider)
        {
            return provider.IsRegistered<T>() ? provider.Resolve<T>() : default;
        }

        public static bool TryResolve<T>(this global::Prism.Ioc.IContainerProvider provider, out T value)
        {
            // A registered type that fails to build still throws; an unregistered one gives
            // default, such as null or 0.
            if (provider.IsRegistered<T>())
            {
                value = provider.Resolve<T>();
                return true;
            }
            value = default;
            return false;
        }
    }
}
