// Stands in for Prism 8.1 (Prism.Ioc.IContainerRegistry): the registering side of the container.
namespace Prism.Ioc;

/// <summary>
/// A subset of Prism's members; the named IsRegistered overload is absent.
/// </summary>
public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance(Type type, object instance);

    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);

    IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);

    IContainerRegistry Register(Type from, Type to, string name);

    IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes);

    bool IsRegistered(Type type);
}
