/*
 * Maps the simple type names of FrameworkElement types in the module assemblies to their types.
 * Create resolves a new instance from the container and wires a view model by naming convention
 * when it has none. GetOrCreate caches one result per name.
 */
using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;

namespace Cydevex.JukeDoX4;

/// <summary>
/// モジュールが名前で指定するビューを作成し、命名規則に従ってビューモデルを関連付けます。
/// </summary>
public sealed class ViewFactory
{
    private readonly IContainerProvider _containerProvider;
    private readonly Dictionary<string, Type> _viewTypes = new();
    /// <summary>
    /// Null results are cached too, so a name with no type is not looked up again.
    /// </summary>
    private readonly Dictionary<string, object?> _views = new();

    public ViewFactory(IContainerProvider containerProvider, IReadOnlyList<IModule> modules)
    {
        _containerProvider = containerProvider;
        // モジュールのアセンブリのビューを名前で引けるようにしておく。同じ名前は先に見つかった型を使う。
        foreach (var type in modules.Select(x => x.GetType().Assembly).Distinct().SelectMany(x => x.GetTypes()))
        {
            if (typeof(FrameworkElement).IsAssignableFrom(type)) _viewTypes.TryAdd(type.Name, type);
        }
    }

    /// <summary>
    /// 名前のビューを初回だけ作成し、以後は同じインスタンスを返します。名前が空か見つからない場合は null を返します。
    /// </summary>
    public object? GetOrCreate(string? name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        if (!_views.TryGetValue(name, out var view)) _views[name] = view = Create(name);
        return view;
    }

    /// <summary>
    /// 名前のビューを作成します。名前が空か見つからない場合は null を返します。
    /// </summary>
    public object? Create(string? name)
    {
        if (string.IsNullOrEmpty(name) || !_viewTypes.TryGetValue(name, out var type)) return null;
        var view = _containerProvider.Resolve(type);
        // Only a view without a DataContext is wired, so a view that got one elsewhere keeps it.
        if (view is FrameworkElement { DataContext: null } element)
        {
            // The view model comes from the default factory set in App, which resolves it from the
            // container.
            ViewModelLocationProvider.AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
        }
        return view;
    }
}
