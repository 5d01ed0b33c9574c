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
    private readonly IReadOnlyList<IModule> _modules;

    public ViewFactory(IContainerProvider containerProvider, IReadOnlyList<IModule> modules)
    {
        _containerProvider = containerProvider;
        _modules = modules;
    }

    /// <summary>
    /// 名前のビューを作成します。名前が空か見つからない場合は null を返します。
    /// </summary>
    public object? Create(string? name)
    {
        var type = Modules.FindView(_modules, name);
        if (type is null) return null;
        var view = _containerProvider.Resolve(type);
        if (view is FrameworkElement { DataContext: null } element)
        {
            ViewModelLocationProvider.AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
        }
        return view;
    }
}
