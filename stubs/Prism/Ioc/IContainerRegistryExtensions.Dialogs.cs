// Stands in for Prism 8.1 (Prism.Wpf's IContainerRegistryExtensions): registration of named dialogs
// and of the dialog window, for the application start.
using System.Collections.Concurrent;
using Prism.Services.Dialogs;

namespace Prism.Ioc;

public static partial class IContainerRegistryExtensions
{
    /// <summary>
    /// The view model type of each dialog view, set on the view when the dialog opens.
    /// </summary>
    internal static readonly ConcurrentDictionary<Type, Type> DialogViewModels = new();

    public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string? name = null)
        where TViewModel : IDialogAware
    {
        DialogViewModels[typeof(TView)] = typeof(TViewModel);
        containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
    }

    public static void RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry) where TWindow : IDialogWindow =>
        containerRegistry.RegisterMany(typeof(TWindow), typeof(IDialogWindow));
}
