/*
 * Registers WindowsPathExtractor as a singleton and maps IPathExtractor to that same instance.
 * TryAdd leaves any existing registrations unchanged, and the generic return type keeps chaining
 * on the caller's collection type.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Windows.IO;

namespace Cydevex.Extensions.Windows.Ioc;

public static class ServiceCollectionExtension {
    public static T AddPathExtractor<T>(this T serviceCollection) where T : IServiceCollection {
        serviceCollection.TryAddSingleton<WindowsPathExtractor>();
        serviceCollection.TryAddSingleton<IPathExtractor>(provider => provider.GetRequiredService<WindowsPathExtractor>());

        return serviceCollection;
    }
}
