// Stands in for Prism 8.1 (Prism.Ioc.IContainerExtension): the container as both registry and provider.
namespace Prism.Ioc;

public interface IContainerExtension : IContainerProvider, IContainerRegistry
{
}
