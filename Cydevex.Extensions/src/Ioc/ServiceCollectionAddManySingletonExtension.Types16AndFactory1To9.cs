/*
 * Registers one implementation class as a singleton and then exposes that same instance under
 * several interface or base types, so each of those service types resolves to one shared object
 * per root provider. The first method lets the container construct the implementation and covers
 * sixteen service types. The other overloads take a factory delegate and cover one to nine service
 * types. In each method the implementation is registered first, and every later registration is a
 * delegate that asks the provider for that implementation, so the object is built once and shared.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Adds seventeen descriptors: one for TImplementation and one for each of the sixteen
    /// interfaces. Because TImplementation is constrained to derive from all sixteen types, each
    /// delegate below can return the implementation as the interface without a cast. The class
    /// constraints on the interfaces are required by AddSingleton&lt;TService&gt;.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16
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
    {
        // The container builds this instance through its constructor and resolves the constructor
        // parameters from the provider. As a singleton it is built on first request and then
        // cached, whichever of the seventeen service types asked first.
        serviceCollection.AddSingleton<TImplementation>();
        // This forwards through a delegate instead of calling AddSingleton<TInterface1,
        // TImplementation>(), because that form would create a separate instance for this
        // interface, and TInterface1 and TInterface2 would resolve to two different objects.
        // AddSingleton appends rather than replaces, so if TInterface1 was registered earlier,
        // GetRequiredService returns this registration and GetServices returns both.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        // The delegates run only at resolution time, so the order of these lines has no effect.
        // Each delegate resolves whichever TImplementation registration is last in the collection.
        // For example, if the caller later adds another TImplementation, all sixteen interfaces
        // resolve to that one.
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface14>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface15>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface16>(provider => provider.GetRequiredService<TImplementation>());
        // Returns the same collection so that calls can be chained, as in
        // services.AddSingletonMany<...>().AddSingletonMany<...>().
        return serviceCollection;
    }

    /// <summary>
    /// Uses the same sharing pattern but with a caller-supplied factory, and adds two descriptors:
    /// TImplementation and TInterface1.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1
        where TInterface1 : class
    {
        // The factory receives the provider and replaces constructor injection. The container
        // caches the factory's result as the singleton, so the forwarding registration below
        // returns that object and does not call the factory again.
        serviceCollection.AddSingleton<TImplementation>(factory);
        // Resolving TInterface1 goes through the provider to TImplementation, and the factory runs
        // only on the first of those requests.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Two interfaces give three descriptors. For example, if TInterface2 is resolved first it
    /// triggers the factory, and a later request for TInterface1 or TImplementation returns that
    /// cached instance.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2
        where TInterface1 : class
        where TInterface2 : class
    {
        // The factory registration must stay in place, because the two forwarding delegates below
        // depend on it. Without it, GetRequiredService<TImplementation> would find no registration
        // and throw.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        // Returns the collection for chaining, as every overload here does.
        return serviceCollection;
    }

    /// <summary>
    /// Three interfaces give four descriptors, all of them backed by the single object that the
    /// factory produces.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
    {
        // The factory is the only place the instance is created, and every one of the three
        // interface lines forwards to it.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Four interfaces give five descriptors, and the steps are the same as in the smaller
    /// overloads.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
    {
        // If the factory throws, the exception reaches whichever service type was resolved first.
        // Nothing is cached, so the next request calls the factory again.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Five interfaces give six descriptors, all sharing one factory-built instance.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
    {
        // This is the only registration that runs user code. The five lines below only look up
        // this registration.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Six interfaces give seven descriptors.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
    {
        // The factory result is cached per root provider, so two providers built from this
        // collection each call the factory once and hold separate instances.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Seven interfaces give eight descriptors.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
    {
        // Registering the factory first is not needed for correctness, because the delegates
        // resolve lazily. It does keep the implementation next to the forwarding registrations
        // that use it.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Eight interfaces give nine descriptors.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
        where TInterface8 : class
    {
        // Calling this overload twice with the same types adds a second factory registration. All
        // the forwarding delegates then resolve the later one, while GetServices<TImplementation>
        // returns both instances.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Nine interfaces give ten descriptors, which makes this the largest factory overload in this
    /// file.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
        where TInterface8 : class
        where TInterface9 : class
    {
        // The factory registration that every interface delegate below resolves through
        // GetRequiredService<TImplementation>.
        serviceCollection.AddSingleton<TImplementation>(factory);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        // Returns the collection so that further registrations can follow in the same expression.
        return serviceCollection;
    }
}
