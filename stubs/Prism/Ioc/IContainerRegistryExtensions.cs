// Stands in for Prism 8.1 (Prism.Ioc.IContainerRegistryExtensions and IContainerProviderExtensions):
// the generic forms the project calls.
namespace Prism.Ioc;

public static partial class IContainerRegistryExtensions
{
    /// <summary>
    /// Only these generic forms exist, fewer than Prism's; each one passes typeof of its type
    /// arguments to the matching member.
    /// </summary>
    public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance) =>
        containerRegistry.RegisterInstance(typeof(TInterface), instance!);

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
        containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry) =>
        containerRegistry.RegisterSingleton(typeof(T), typeof(T));

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry, Func<IContainerProvider, object> factoryMethod) =>
        containerRegistry.RegisterSingleton(typeof(T), factoryMethod);

    public static IContainerRegistry RegisterManySingleton<T>(this IContainerRegistry containerRegistry, params Type[] serviceTypes) =>
        containerRegistry.RegisterManySingleton(typeof(T), serviceTypes);

    public static IContainerRegistry RegisterMany<T>(this IContainerRegistry containerRegistry, params Type[] serviceTypes) =>
        containerRegistry.RegisterMany(typeof(T), serviceTypes);
}

public static class IContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    /// <summary>
    /// Only a provider that is also a registry can answer; any other provider counts as "not registered".
    /// </summary>
    public static bool IsRegistered<T>(this IContainerProvider containerProvider) =>
        containerProvider is IContainerRegistry containerRegistry && containerRegistry.IsRegistered(typeof(T));
}
