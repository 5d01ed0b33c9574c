// Stands in for Prism 8.1 (Prism.Ioc.ContainerResolutionException): what the container throws when it
// cannot resolve a service.
namespace Prism.Ioc;

public sealed class ContainerResolutionException(string message) : Exception(message)
{
}
