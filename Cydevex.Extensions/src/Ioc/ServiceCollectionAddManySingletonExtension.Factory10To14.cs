/*
 * Registers one class as a singleton through a caller-supplied factory, then exposes that same
 * object under ten to fourteen further service types, with one overload for each count. Each
 * overload first adds a factory registration for the implementation type. It then adds one
 * forwarding registration per interface, and each forwarding factory asks the provider for the
 * implementation type. Nothing is built here: the container runs the factory lazily on the first
 * request for the implementation or any forwarded type, and later requests in that root provider
 * get the cached object. The overloads share no state, and each returns the collection it was
 * given so calls can be chained.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// AddSingleton But also added Services are connected by Factory
    /// </summary>
    /// <param name="serviceCollection"></param>
    /// <param name="factory"></param>
    /// <typeparam name="TImplementation"></typeparam>
    /// <typeparam name="TInterface1"></typeparam>
    /// <typeparam name="TInterface2"></typeparam>
    /// <typeparam name="TInterface3"></typeparam>
    /// <typeparam name="TInterface4"></typeparam>
    /// <typeparam name="TInterface5"></typeparam>
    /// <typeparam name="TInterface6"></typeparam>
    /// <typeparam name="TInterface7"></typeparam>
    /// <typeparam name="TInterface8"></typeparam>
    /// <typeparam name="TInterface9"></typeparam>
    /// <typeparam name="TInterface10"></typeparam>
    /// <returns></returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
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
        // Type inference makes TImplementation the service type of this descriptor, so the
        // concrete class itself is registered, and this is the entry every forwarding lambda below
        // looks up. Where this entry sits in the collection does not matter for that lookup,
        // because the lookup happens at resolve time; what matters is that the entry is still
        // present when the provider is built.
        serviceCollection.AddSingleton(factory);
        // Forwarding through GetRequiredService, instead of passing the factory again, is what
        // makes all interfaces share one object. A separate factory per interface would give each
        // interface its own singleton, which means eleven objects for ten interfaces. With
        // forwarding, resolving TInterface1 and then TInterface2 yields reference-equal results,
        // and the factory runs once.
        serviceCollection.AddSingleton<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        // TImplementation satisfies every interface constraint, so the object returned by
        // GetRequiredService converts implicitly to the lambda's declared return type without a
        // cast.
        serviceCollection.AddSingleton<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        // Each call appends a descriptor rather than replacing one, so an interface registered
        // before this method keeps its old entry. Single resolution picks the later entry added
        // here, while enumerating all services of that type returns both.
        serviceCollection.AddSingleton<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        // The caller's collection comes back holding eleven new descriptors for this ten-interface
        // overload: one for the implementation and one per interface.
        return serviceCollection;
    }

    /// <summary>
    /// AddSingleton But also added Services are connected by Factory
    /// </summary>
    /// <param name="serviceCollection"></param>
    /// <param name="factory"></param>
    /// <typeparam name="TImplementation"></typeparam>
    /// <typeparam name="TInterface1"></typeparam>
    /// <typeparam name="TInterface2"></typeparam>
    /// <typeparam name="TInterface3"></typeparam>
    /// <typeparam name="TInterface4"></typeparam>
    /// <typeparam name="TInterface5"></typeparam>
    /// <typeparam name="TInterface6"></typeparam>
    /// <typeparam name="TInterface7"></typeparam>
    /// <typeparam name="TInterface8"></typeparam>
    /// <typeparam name="TInterface9"></typeparam>
    /// <typeparam name="TInterface10"></typeparam>
    /// <typeparam name="TInterface11"></typeparam>
    /// <returns></returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11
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
        // If the collection already held a TImplementation registration, this later one wins for
        // single resolution, so the forwarded interfaces follow this factory's object rather than
        // the earlier one.
        serviceCollection.AddSingleton(factory);
        // Each interface carries a class constraint because the factory form of AddSingleton only
        // accepts reference service types; without the constraint these calls would not compile.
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
        // The constraints allow the same type to be passed for two interface parameters, which
        // yields two descriptors for that type. Both resolve to the one shared object, so
        // enumerating that type returns the same reference twice.
        serviceCollection.AddSingleton<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        // Twelve descriptors result here: eleven forwarding entries plus the implementation entry.
        return serviceCollection;
    }

    /// <summary>
    /// AddSingleton But also added Services are connected by Factory
    /// </summary>
    /// <param name="serviceCollection"></param>
    /// <param name="factory"></param>
    /// <typeparam name="TImplementation"></typeparam>
    /// <typeparam name="TInterface1"></typeparam>
    /// <typeparam name="TInterface2"></typeparam>
    /// <typeparam name="TInterface3"></typeparam>
    /// <typeparam name="TInterface4"></typeparam>
    /// <typeparam name="TInterface5"></typeparam>
    /// <typeparam name="TInterface6"></typeparam>
    /// <typeparam name="TInterface7"></typeparam>
    /// <typeparam name="TInterface8"></typeparam>
    /// <typeparam name="TInterface9"></typeparam>
    /// <typeparam name="TInterface10"></typeparam>
    /// <typeparam name="TInterface11"></typeparam>
    /// <typeparam name="TInterface12"></typeparam>
    /// <returns></returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12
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
        // The factory is not called during this method, so any exception it throws surfaces from
        // the first resolve call that reaches it, whether that call asks for the implementation or
        // for one of the interfaces.
        serviceCollection.AddSingleton(factory);
        // If the factory returns null, GetRequiredService throws for every forwarded interface,
        // whereas a plain GetService request for the implementation returns null.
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
        // Like the other forwarding entries, this one refers only to the implementation type and
        // not to the factory, so replacing the implementation registration later also redirects
        // this interface.
        serviceCollection.AddSingleton<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        // Returns the caller's collection with thirteen entries added.
        return serviceCollection;
    }

    /// <summary>
    /// AddSingleton But also added Services are connected by Factory
    /// </summary>
    /// <param name="serviceCollection"></param>
    /// <param name="factory"></param>
    /// <typeparam name="TImplementation"></typeparam>
    /// <typeparam name="TInterface1"></typeparam>
    /// <typeparam name="TInterface2"></typeparam>
    /// <typeparam name="TInterface3"></typeparam>
    /// <typeparam name="TInterface4"></typeparam>
    /// <typeparam name="TInterface5"></typeparam>
    /// <typeparam name="TInterface6"></typeparam>
    /// <typeparam name="TInterface7"></typeparam>
    /// <typeparam name="TInterface8"></typeparam>
    /// <typeparam name="TInterface9"></typeparam>
    /// <typeparam name="TInterface10"></typeparam>
    /// <typeparam name="TInterface11"></typeparam>
    /// <typeparam name="TInterface12"></typeparam>
    /// <typeparam name="TInterface13"></typeparam>
    /// <returns></returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13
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
        // The implementation entry comes first and the forwarding entries follow in parameter
        // order, which is also the order in which they appear when the collection is enumerated.
        serviceCollection.AddSingleton(factory);
        // Because the lambda resolves from the provider it is handed, the shared object belongs to
        // whichever root provider runs it. Two providers built from this collection each call the
        // factory once and hold separate objects.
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
        // Removing the implementation descriptor before the provider is built would make this and
        // every other forwarded interface throw on resolve, since GetRequiredService finds nothing
        // to forward to.
        serviceCollection.AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        // Fourteen descriptors result.
        return serviceCollection;
    }

    /// <summary>
    /// AddSingleton But also added Services are connected by Factory
    /// </summary>
    /// <param name="serviceCollection"></param>
    /// <param name="factory"></param>
    /// <typeparam name="TImplementation"></typeparam>
    /// <typeparam name="TInterface1"></typeparam>
    /// <typeparam name="TInterface2"></typeparam>
    /// <typeparam name="TInterface3"></typeparam>
    /// <typeparam name="TInterface4"></typeparam>
    /// <typeparam name="TInterface5"></typeparam>
    /// <typeparam name="TInterface6"></typeparam>
    /// <typeparam name="TInterface7"></typeparam>
    /// <typeparam name="TInterface8"></typeparam>
    /// <typeparam name="TInterface9"></typeparam>
    /// <typeparam name="TInterface10"></typeparam>
    /// <typeparam name="TInterface11"></typeparam>
    /// <typeparam name="TInterface12"></typeparam>
    /// <typeparam name="TInterface13"></typeparam>
    /// <typeparam name="TInterface14"></typeparam>
    /// <returns></returns>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14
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
    {
        // This is the widest overload, with fifteen descriptors in all: the implementation entry
        // here plus fourteen forwarding entries.
        serviceCollection.AddSingleton(factory);
        // Each forwarding entry is itself a singleton, so its lambda runs at most once per
        // provider when it succeeds. The first interface resolved triggers the factory; later
        // interfaces only fetch the already-cached implementation.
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
        serviceCollection.AddSingleton<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        // The last forwarding entry mirrors every line above it and differs only in the service
        // type it registers.
        serviceCollection.AddSingleton<TInterface14>(provider => provider.GetRequiredService<TImplementation>());
        // Returning the same collection lets further registrations chain after this call.
        return serviceCollection;
    }
}
