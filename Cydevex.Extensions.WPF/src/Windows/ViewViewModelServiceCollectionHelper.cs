/*
 * Registers view and view model types with the dependency injection container, constrained to user
 * controls or windows and to view models that raise property change notifications.
 */
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Cydevex.Extensions.WPF.Windows;

public static class ViewViewModelServiceCollectionHelper
{
    public static IServiceCollection AddControl<TControl, TViewModel>(this IServiceCollection collection)
        where TControl : UserControl
        where TViewModel : class, INotifyPropertyChanged
    {
        // Transient: each resolve creates a fresh control and a fresh view model.
        collection.AddTransient<TControl>();
        collection.AddTransient<TViewModel>();

        return collection;
    }

    public static IServiceCollection AddView<TView, TViewModel>(this IServiceCollection collection)
        where TView : Window
        where TViewModel : class, INotifyPropertyChanged
    {
        collection.AddTransient<TView>();
        collection.AddTransient<TViewModel>();

        return collection;
    }

    public static IServiceCollection AddViewSharedViewModel<TView, TViewModel>(this IServiceCollection collection)
        where TView : Window
        where TViewModel : class, INotifyPropertyChanged
    {
        collection.AddTransient<TView>();
        // Singleton lifetime: every window resolved from this container receives the same view
        // model instance, while each window itself is new.
        collection.AddSingleton<TViewModel>();

        return collection;
    }
}
