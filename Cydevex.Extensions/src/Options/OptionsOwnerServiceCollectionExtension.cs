/*
 * Registers a JSON-backed options owner so that TOptionOwner, IOptionsOwner<TOption> and
 * IOptionsMonitor<TOption> resolve to one singleton.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Cydevex.Extensions.Options;

public static class OptionsOwnerServiceCollectionExtension
{
    public static IServiceCollection AddJsonOption<TOption, TOptionOwner>(this IServiceCollection serviceCollection)
        where TOption : class, new()
        where TOptionOwner : class, IOptionsOwner<TOption>
    {
        // TryAddSingleton keeps the first registry, so every AddJsonOption call shares one
        // setting.json; relaxed escaping and indentation keep the file readable. Later calls still
        // build a registry that is then dropped.
        serviceCollection.TryAddSingleton(new JsonSettingRegistry("setting.json",
                                                                  new JsonSerializerOptions
                                                                  {
                                                                      Encoder = JavaScriptEncoder
                                                                         .UnsafeRelaxedJsonEscaping,
                                                                      WriteIndented = true
                                                                  }));
        serviceCollection.AddSingleton<TOptionOwner>();
        // Forwarding through GetRequiredService makes both interfaces return the TOptionOwner
        // instance rather than new ones; repeated calls for the same types add duplicate
        // registrations.
        serviceCollection.AddSingleton<IOptionsOwner<TOption>>(provider =>
                                                                   provider.GetRequiredService<TOptionOwner>());
        serviceCollection.AddSingleton<IOptionsMonitor<TOption>>(provider => provider.GetRequiredService<TOptionOwner>());
        return serviceCollection;
    }
}
