// Stands in for Prism 8.1 (Prism.Regions.RegionManager): modules register views by region name, and
// an element of the shell becomes the region of that name through the attached property RegionName
// (xmlns:prism="clr-namespace:Prism.Regions;assembly=Prism", prism:RegionManager.RegionName="Tag").
// Like Prism's region view registry, the registrations are shared by every RegionManager, so a
// view reaches the region whether it is registered before or after the region appears. A
// ContentControl shows the first view, an ItemsControl or a Panel holds all of them. A view with no
// DataContext gets its view model through ViewModelLocationProvider.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    private static readonly object Sync = new();
    private static readonly Dictionary<string, List<Func<object>>> Views = new();
    private static readonly Dictionary<string, List<DependencyObject>> Regions = new();

    private readonly IContainerProvider _containerProvider;

    public RegionManager(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
    }

    public static string? GetRegionName(DependencyObject regionTarget) => (string?)regionTarget.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject regionTarget, string? regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

    /// <summary>
    /// The view is built by the container each time a region of that name takes it.
    /// </summary>
    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
    {
        Func<object> createView = () =>
        {
            var view = _containerProvider.Resolve(viewType);
            Prism.Mvvm.ViewModelLocationProvider.AutoWire(view);
            return view;
        };
        DependencyObject[] targets;
        lock (Sync)
        {
            if (!Views.TryGetValue(regionName, out var views)) Views[regionName] = views = new List<Func<object>>();
            views.Add(createView);
            targets = Regions.TryGetValue(regionName, out var regions) ? regions.ToArray() : [];
        }

        foreach (var target in targets) AddView(target, createView);
        return this;
    }

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not string regionName) return;
        Func<object>[] views;
        lock (Sync)
        {
            if (!Regions.TryGetValue(regionName, out var regions)) Regions[regionName] = regions = new List<DependencyObject>();
            regions.Add(d);
            views = Views.TryGetValue(regionName, out var list) ? list.ToArray() : [];
        }

        foreach (var createView in views) AddView(d, createView);
    }

    private static void AddView(DependencyObject target, Func<object> createView) =>
        target.Dispatcher.Invoke(() =>
        {
            switch (target)
            {
                case ContentControl contentControl:
                    if (contentControl.Content is null) contentControl.Content = createView();
                    break;
                case ItemsControl itemsControl:
                    itemsControl.Items.Add(createView());
                    break;
                case Panel panel:
                    panel.Children.Add((UIElement)createView());
                    break;
                default:
                    throw new InvalidOperationException($"{target.GetType()} cannot host the region '{GetRegionName(target)}'.");
            }
        });
}
