/*
 * Registers one already-built object in a Microsoft.Extensions.DependencyInjection service
 * collection under its concrete type and under eight to thirteen further service types, so that
 * resolving any of those types yields that same object. Each overload first adds the instance as a
 * singleton for TImplementation. It then adds one factory singleton per interface type, and each
 * factory asks the provider for TImplementation. Finally it returns the same collection so calls
 * can be chained. The overloads differ only in how many interface types they accept, and the
 * generic constraints make the compiler check that the instance's type implements every one of
 * them.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

/// <summary>
/// ServiceCollectionAddManySingletonExtension.cs
/// </summary>
public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Adds nine descriptors: one for TImplementation bound to instance and one factory for each of
    /// the eight interface types. The interface registrations never hold instance directly; they
    /// resolve TImplementation at request time. If the collection later gains another
    /// TImplementation registration, the last one added is what these factories receive. The calls
    /// are plain adds rather than try-adds, so calling this twice with the same types leaves two
    /// descriptors per type, and an enumerable resolve of any of them yields two entries.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8>(this IServiceCollection serviceCollection,
        TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
        where TInterface8 : class
    {
        // The concrete registration carries the object itself, so the provider hands back this
        // exact reference rather than constructing one. It is the single source every factory
        // below reads from.
        serviceCollection.AddSingleton<TImplementation>(instance);
        // The factory runs when TInterface1 is first resolved from a built provider, not during
        // this call. Its result is the object registered for TImplementation, cast implicitly
        // through the constraint that TImplementation implements TInterface1.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        // Returning the argument collection lets callers chain further registrations onto the same
        // builder.
        return serviceCollection;
    }

    /// <summary>
    /// Same scheme as the eight-interface overload with one more type, giving ten descriptors in
    /// total. If a caller passes the same type in two interface positions, for example IFoo as both
    /// TInterface1 and TInterface2, IFoo ends up with two factory descriptors. A single resolve of
    /// IFoo still returns the instance, while an enumerable resolve of IFoo returns it twice.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8,
        TInterface9>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8, TInterface9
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
        // Each factory below returns whatever the provider resolves for TImplementation, which is
        // this instance unless a later registration for the same type replaces it.
        serviceCollection.AddSingleton<TImplementation>(instance);
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        // Each interface registration is itself a singleton, so its factory runs at most once per
        // root provider and the result is cached. Here that result is only the already-held
        // instance.
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Ten-interface variant, adding eleven descriptors. The class constraint on every interface
    /// type parameter limits it to reference types, which the factory form of AddSingleton requires
    /// for its service type.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8,
        TInterface9, TInterface10>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8, TInterface9,
        TInterface10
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
        // The concrete type comes first. For example, a caller passing a Foo that implements IA
        // through IJ gets Foo followed by IA…IJ in the collection, eleven entries in this order.
        serviceCollection.AddSingleton<TImplementation>(instance);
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
        return serviceCollection;
    }

    /// <summary>
    /// Eleven-interface variant, adding twelve descriptors. The TImplementation constraint lists
    /// every interface, so passing an instance whose type lacks any of them is a compile error
    /// rather than a failure at resolve time.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8,
        TInterface9, TInterface10, TInterface11>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8, TInterface9,
        TInterface10, TInterface11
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
    {
        // The only descriptor that references the instance directly. Removing it from the
        // collection before the provider is built would make every interface factory here throw
        // from GetRequiredService when resolved.
        serviceCollection.AddSingleton<TImplementation>(instance);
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
        serviceCollection.AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Twelve-interface variant, adding thirteen descriptors. For example, with a class Foo
    /// implementing IA through IL, GetRequiredService&lt;IC&gt;() and
    /// GetRequiredService&lt;Foo&gt;() return the same reference, because the factory for IC only
    /// resolves Foo.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8,
        TInterface9, TInterface10, TInterface11, TInterface12>(this IServiceCollection serviceCollection, TImplementation instance)
         where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8, TInterface9,
        TInterface10, TInterface11, TInterface12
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
    {
        // All twelve factories below depend on this registration being resolvable from the final
        // provider.
        serviceCollection.AddSingleton<TImplementation>(instance);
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
        serviceCollection.AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Thirteen-interface variant, adding fourteen descriptors. As in the other overloads, the
    /// lambdas use only the provider they receive and the type arguments. The instance stays
    /// reachable through the TImplementation descriptor alone.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4,
        TInterface5, TInterface6, TInterface7, TInterface8,
        TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6,
        TInterface7, TInterface8, TInterface9,
        TInterface10, TInterface11, TInterface12, TInterface13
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
    {
        // Binds the caller's object to its concrete type; the thirteen factory registrations that
        // follow all route back to it.
        serviceCollection.AddSingleton<TImplementation>(instance);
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
        serviceCollection.AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        // The last factory follows the same pattern as the twelve before it, so all thirteen
        // interface types resolve to one shared object.
        serviceCollection.AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        // The collection now holds fourteen new descriptors, and the same collection is returned
        // for chaining.
        return serviceCollection;
    }
}
