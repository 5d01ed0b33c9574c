using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

/// <summary>
/// Extensions for register methods.
/// </summary>
public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Adds a singleton services of the many type you choose
    /// to the specified <see cref="IServiceCollection"/>.
    /// </summary>
    /// <typeparam name="TImplementation">The type of services.</typeparam>
    /// <typeparam name="TInterface1">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface2">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface3">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface4">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface5">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface6">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface7">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface8">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface9">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface10">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface11">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface12">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface13">The type of services you what to register one of multiple.</typeparam>
    /// <typeparam name="TInterface14">The type of services you what to register one of multiple.</typeparam>
    /// <param name="serviceCollection">The <see cref="IServiceCollection"/> to add serivices to.</param>
    /// <param name="instance">An instance.</param>
    /// <returns>The <see cref="IServiceCollection"/>.</returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>
    (
        this IServiceCollection serviceCollection, TImplementation instance
    )
    where TInterface1 : class
    where TInterface2 : class
    where TInterface3 : class
    where TInterface4 : class
    where TInterface5 : class
    where TInterface6 : class
    where TInterface7 : class
    where TInterface8 : class
    where TInterface9 : class
    where TInterface10 : class
    where TInterface11 : class
    where TInterface12 : class
    where TInterface13 : class
    where TInterface14 : class
    where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14
        => serviceCollection
            .AddSingleton(instance)
            .AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface14>(provider => provider.GetRequiredService<TImplementation>());

    /// <inheritdoc cref="AddSingletonMany{TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14}(IServiceCollection, TImplementation)" />
    /// <typeparam name="TInterface15">The type of services you what to register one of multiple.</typeparam>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15>
    (
        this IServiceCollection serviceCollection, TImplementation instance
    )
    where TInterface1 : class
    where TInterface2 : class
    where TInterface3 : class
    where TInterface4 : class
    where TInterface5 : class
    where TInterface6 : class
    where TInterface7 : class
    where TInterface8 : class
    where TInterface9 : class
    where TInterface10 : class
    where TInterface11 : class
    where TInterface12 : class
    where TInterface13 : class
    where TInterface14 : class
    where TInterface15 : class
    where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15
        => serviceCollection
            .AddSingleton(instance)
            .AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface14>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface15>(provider => provider.GetRequiredService<TImplementation>());

    /// <inheritdoc cref="AddSingletonMany{TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15}(IServiceCollection, TImplementation)" />
    /// <typeparam name="TInterface16">The type of services you what to register one of multiple.</typeparam>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16>
    (
        this IServiceCollection serviceCollection, TImplementation instance
    )
    where TInterface1 : class
    where TInterface2 : class
    where TInterface3 : class
    where TInterface4 : class
    where TInterface5 : class
    where TInterface6 : class
    where TInterface7 : class
    where TInterface8 : class
    where TInterface9 : class
    where TInterface10 : class
    where TInterface11 : class
    where TInterface12 : class
    where TInterface13 : class
    where TInterface14 : class
    where TInterface15 : class
    where TInterface16 : class
    where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16
        => serviceCollection
            .AddSingleton(instance)
            .AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface14>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface15>(provider => provider.GetRequiredService<TImplementation>())
            .AddSingleton<TInterface16>(provider => provider.GetRequiredService<TImplementation>());
}
