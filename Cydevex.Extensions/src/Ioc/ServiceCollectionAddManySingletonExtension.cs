/*
 * Registers one concrete class as a singleton and publishes that same instance under between one
 * and ten service types it implements, so consumers asking for any of those types share one
 * object. Each overload first adds a plain singleton registration for the implementation, then one
 * factory registration per extra type whose delegate asks the provider for the implementation. The
 * container therefore builds the object once, and every extra type forwards to it. The overloads
 * differ only in how many types they forward, and each returns the collection it was given so
 * calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Adds two descriptors: one for TImplementation and one forwarding TInterface1 to it.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1
        where TInterface1 : class
    {
        // The forwarding factories below depend on this registration existing when a service is
        // first resolved, not when it is added, so its place in the collection does not matter; if
        // it were absent at resolve time, GetRequiredService would throw
        // InvalidOperationException.
        serviceCollection.AddSingleton<TImplementation>();
        // Forwarding through a factory instead of AddSingleton<TInterface1, TImplementation>() is
        // what makes the alias share the instance, because the typed form would have the container
        // construct a second, separate TImplementation for this service type.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        // Returning the same collection allows chaining, for example services.AddSingletonMany<A,
        // IA>().AddSingletonMany<B, IB, IC>().
        return serviceCollection;
    }

    /// <summary>
    /// For a class Cache implementing IReader and IWriter, AddSingletonMany&lt;Cache, IReader,
    /// IWriter&gt;() adds three descriptors, and resolving Cache, IReader and IWriter from the same
    /// provider returns one and the same Cache object.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2
        where TInterface1 : class
        where TInterface2 : class
    {
        // The class constraints on every type parameter are required by the AddSingleton overloads
        // used here, which accept only reference types as service types.
        serviceCollection.AddSingleton<TImplementation>();
        // The delegate runs lazily, on the first request for TInterface1, and the container caches
        // its result, so later requests return the stored reference without calling it again.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        // Each alias has its own descriptor, so removing or replacing the TInterface2 registration
        // later leaves the other types untouched.
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Adds four descriptors; calling it twice with the same types appends four more rather than
    /// replacing the first set.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
    {
        // If TImplementation is registered twice, a single resolution returns the last
        // registration, and every forwarding factory resolves that same last instance.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        // With duplicate calls, IEnumerable<TInterface3> yields two entries, but both forwarding
        // delegates return the one TImplementation instance described above.
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern with four forwarded types, for five descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
    {
        // When the container builds TImplementation, it resolves that class's constructor
        // dependencies from the root provider, so the object lives as long as the provider.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        // A null collection makes the first AddSingleton call throw ArgumentNullException before
        // anything is registered.
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern with five forwarded types, for six descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
    {
        // The shared instance exists only after something requests TImplementation or any of the
        // forwarded types; merely registering creates nothing.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        // Resolving TInterface5 first still builds the object through the TImplementation
        // registration above, so the creation order of aliases cannot yield different instances.
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern with six forwarded types, for seven descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
    {
        // Constraints on TImplementation ensure at compile time that it implements every forwarded
        // type, so each delegate's result converts to its service type without a cast.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        // Resolving any alias from a scope still returns the root singleton, because the forwarded
        // registrations are singletons themselves.
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern with seven forwarded types, for eight descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
    {
        // All eight descriptors are appended in order, implementation first, then aliases one to
        // seven.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        // Chained calls keep appending to this same collection.
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern with eight forwarded types, for nine descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8>(this IServiceCollection serviceCollection)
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
        // Adding a ninth alias requires a new overload, since each arity is written out
        // separately.
        serviceCollection.AddSingleton<TImplementation>();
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
    /// Same pattern with nine forwarded types, for ten descriptors in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9>(this IServiceCollection serviceCollection)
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
        // As in every overload, the implementation is registered once, and each following line
        // adds only a forwarding factory.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// The largest arity: ten forwarded types plus the implementation add eleven descriptors to the
    /// collection.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10>(
        this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10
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
    {
        // Every alias below resolves through this one registration, so all eleven service types
        // yield the same object from a given provider.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        // The caller's collection is returned with eleven more descriptors than it had on entry.
        return serviceCollection;
    }
}
