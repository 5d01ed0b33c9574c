/*
 * Registers JSON-file option handling and an IServiceProvider adapter with a Prism registry.
 * ConfigureJsonOption puts one JsonSettingRegistry instance, built from a default file path and
 * serializer options, into the container. RegisterJsonOption makes one option owner singleton
 * reachable under its own type, IOptionsOwner and IOptionsMonitor. ServiceProviderProxy answers
 * IServiceProvider lookups from the Prism container.
 */
using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Prism.Ioc
{
    public static class ContainerRegistryExtension
    {
        public static void ConfigureJsonOption(this global::Prism.Ioc.IContainerRegistry containerRegistry, string defaultFilePath, global::System.Text.Json.JsonSerializerOptions? jsonSerializerOptions = null)
        {
            // These defaults apply only when no options are passed; an enum value is then written
            // as its name through JsonStringEnumConverter, the output is indented, and read-only
            // members are skipped.
            global::System.Text.Json.JsonSerializerOptions? o = jsonSerializerOptions ?? new()
            {
                WriteIndented = true,
                AllowTrailingCommas = true,
                IncludeFields = false,
                DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Never,
                IgnoreReadOnlyProperties = true,
                IgnoreReadOnlyFields = true,
                Encoder = global::System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                Converters =
            {
                new global::System.Text.Json.Serialization.JsonStringEnumConverter()
            },
            };
            global::System.Text.Json.JsonSerializerOptions? e = o;
            containerRegistry.RegisterInstance<global::Cydevex.Extensions.Options.JsonSettingRegistry>(new global::Cydevex.Extensions.Options.JsonSettingRegistry(defaultFilePath, e));
        }

        public static void RegisterJsonOption<TOption, TOptionOwner>(this global::Prism.Ioc.IContainerRegistry containerRegistry) where TOption : class, new() where TOptionOwner : class, global::Cydevex.Extensions.Options.IOptionsOwner<TOption>
        {
            containerRegistry.RegisterSingleton<TOptionOwner>();
            // Both interface registrations resolve the TOptionOwner singleton, so the owner,
            // IOptionsOwner and IOptionsMonitor are all one object.
            containerRegistry.RegisterSingleton<global::Cydevex.Extensions.Options.IOptionsOwner<TOption>>(cr => cr.Resolve<TOptionOwner>());
            containerRegistry.RegisterSingleton<global::Microsoft.Extensions.Options.IOptionsMonitor<TOption>>(cr => cr.Resolve<TOptionOwner>());
        }
    }

    public sealed class ServiceProviderProxy : global::System.IServiceProvider
    {
        private readonly global::Prism.Ioc.IContainerProvider _containerProvider;

        public ServiceProviderProxy(global::Prism.Ioc.IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        /// <summary>
        /// Every lookup goes to the Prism container's Resolve; a service that is not registered and
        /// cannot be resolved gives null, while a registered one that fails to build still throws.
        /// </summary>
        public object GetService(global::System.Type serviceType)
        {
            // When the provider is not also an IContainerRegistry, the filter is always true, so
            // every resolution failure gives null.
            try
            {
                return _containerProvider.Resolve(serviceType);
            }
            catch (global::Prism.Ioc.ContainerResolutionException)
                when (!(_containerProvider is global::Prism.Ioc.IContainerRegistry registry && registry.IsRegistered(serviceType)))
            {
                return null!;
            }
        }
    }
}
