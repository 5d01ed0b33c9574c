// Stands in for Prism 8.1 (Prism.DryIoc.PrismIocExtensions) and the two DryIoc members it leads to:
// DryIoc.IContainer (here the container of DryIocContainerExtension itself) and
// DryIoc.Microsoft.DependencyInjection.DryIocAdapter.Populate.
using Prism.Ioc;

namespace Prism.DryIoc
{
    public static class PrismIocExtensions
    {
        public static global::DryIoc.IContainer GetContainer(this IContainerRegistry containerRegistry) =>
            ((DryIocContainerExtension)containerRegistry).Instance;
    }
}

namespace DryIoc
{
    public interface IContainer
    {
    }
}

namespace DryIoc.Microsoft.DependencyInjection
{
    public static class DryIocAdapter
    {
        /// <summary>
        /// Adds every descriptor to the container, after what it holds already.
        /// </summary>
        public static void Populate(this IContainer container, IEnumerable<global::Microsoft.Extensions.DependencyInjection.ServiceDescriptor> descriptors)
        {
            var extension = (global::Prism.DryIoc.DryIocContainerExtension)container;
            foreach (var descriptor in descriptors) extension.Add(descriptor);
        }
    }
}
