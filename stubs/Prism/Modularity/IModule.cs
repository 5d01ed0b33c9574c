// Stands in for Prism 8.1 (Prism.Modularity.IModule): a module registers its types, then initializes.
using Prism.Ioc;

namespace Prism.Modularity;

public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);

    void OnInitialized(IContainerProvider containerProvider);
}
