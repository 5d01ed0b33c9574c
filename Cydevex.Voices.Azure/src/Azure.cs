/*
 * Registers the Azure voice services with a dependency injection container through one extension
 * method, which returns the same collection it was given so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Options;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using Cydevex.Voices.Azure.Voice;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.Azure;

public static class Azure
{
    /// <summary>
    ///     Azure の音声機能を準備する。
    /// </summary>
    public static TServiceCollection AddAzureVoice<TServiceCollection>(this TServiceCollection serviceCollection)
        where TServiceCollection : IServiceCollection
    {
        // TryAddSingleton keeps any IAzureFunctionLock registered earlier, so a host can supply
        // its own lock before calling this; the other calls add entries unconditionally, so
        // calling this method twice registers them again.
        serviceCollection.TryAddSingleton<IAzureFunctionLock, AzureFunctionLock>();
        serviceCollection.AddJsonOption<AzureVoiceConfiguration, AzureVoiceConfigurationOwner>();
        serviceCollection.AddSingleton<AzureVoiceCloudProfiles>();

        serviceCollection.AddJsonOption<AzureVoiceOption, AzureVoiceOptionOwner>();

        serviceCollection.AddSingletonMany<AzureTokenHandler, ITokenHandler>();
        serviceCollection.AddSingleton<SsmlBuilder>();

        serviceCollection.AddSingleton<AzureVoiceSystem>();
        serviceCollection.AddSingletonMany<AzureVoiceProvider, IVoiceProvider>();

        serviceCollection.AddSingleton<AzureSynthesizer>();
        serviceCollection.AddSingleton<AzureVoiceTestPlay>();

        // Returning TServiceCollection rather than IServiceCollection keeps the caller's concrete
        // type for further chained calls.
        return serviceCollection;
    }
}
