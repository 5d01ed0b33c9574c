// Stands in for Prism 8.1 (Prism.Ioc.IContainerProvider): the resolving side of the container.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    object Resolve(Type type, string name);
}
