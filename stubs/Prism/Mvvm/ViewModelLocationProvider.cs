// Stands in for Prism 8.1 (Prism.Mvvm.ViewModelLocationProvider): a view that has no DataContext gets
// its view model by the naming rule "same namespace, view name + ViewModel (or + Model when the
// name ends in View)", built by the factory that the application sets (the container).
using System.Windows;

namespace Prism.Mvvm;

public static class ViewModelLocationProvider
{
    private static Func<object, Type, object> _defaultViewModelFactory = (_, type) => Activator.CreateInstance(type)!;

    public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory) => _defaultViewModelFactory = viewModelFactory;

    public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
    {
        var viewType = view.GetType();
        var suffix = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
        var viewModelType = viewType.Assembly.GetType($"{viewType.FullName}{suffix}");
        if (viewModelType is null) return;
        setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
    }

    /// <summary>
    /// Region views are wired as Prism 8 does when the view sets no DataContext of its own.
    /// </summary>
    internal static void AutoWire(object view)
    {
        if (view is FrameworkElement { DataContext: null } element)
        {
            AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
        }
    }
}
