/*
 * Plugs the SAPI voice into a dependency-injection container: AddSapiVoice registers a function
 * lock, a JSON-backed SapiSetting option, the token handler, the voice registry, the synthesizer
 * and the test-play service, then returns the same collection for chaining. The default lock ties
 * Available to a shared always-true property and derives Enabled from it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Reactive.Bindings;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Reactive;
using Cydevex.Voices.Sapi.Setting;
using Cydevex.Voices.Sapi.Synthesize;
using Cydevex.Voices.Sapi.Voice;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.Sapi;

/// <summary>
/// Availability is a shared always-true property, so this lock never reports SAPI as unavailable,
/// and Enabled follows it.
/// </summary>
public sealed class SapiFunctionLock : ISapiFunctionLock
{
    /// <inheritdoc />
    public IReadOnlyReactiveProperty<bool> Available { get; } = AlwaysTrueReactiveProperty.Instance;

    /// <inheritdoc />
    public ReadOnlyReactivePropertySlim<bool> Enabled { get; } = AlwaysTrueReactiveProperty.Instance.ToReadOnlyReactivePropertySlim();
}

public static class Sapi
{
    public static TServiceCollection AddSapiVoice<TServiceCollection>(this TServiceCollection serviceCollection)
        where TServiceCollection : IServiceCollection
    {
        // TryAdd keeps any ISapiFunctionLock registered before this call, so a host can supply its
        // own lock by registering it first; the two AddSingleton calls below add their services
        // unconditionally.
        serviceCollection.TryAddSingleton<ISapiFunctionLock, SapiFunctionLock>();
        serviceCollection.AddJsonOption<SapiSetting, SapiSettingOwner>();
        serviceCollection.AddSingletonMany<SapiTokenHandler, ITokenHandler>();
        serviceCollection.AddSingletonMany<SapiVoiceRegistry, IVoiceProvider>();
        serviceCollection.AddSingleton<SapiSynthesizer>();
        serviceCollection.AddSingleton<SapiVoiceTestPlay>();
        return serviceCollection;
    }
}
