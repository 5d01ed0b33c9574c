// Stands in for Prism 8.1 (Prism.Regions.IRegionManager and IRegionManagerExtensions).
namespace Prism.Regions;

/// <summary>
/// Only RegisterViewWithRegion; Prism's Regions and RequestNavigate are absent.
/// </summary>
public interface IRegionManager
{
    IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
}

public static class IRegionManagerExtensions
{
    public static IRegionManager RegisterViewWithRegion<T>(this IRegionManager regionManager, string regionName) =>
        regionManager.RegisterViewWithRegion(regionName, typeof(T));
}
