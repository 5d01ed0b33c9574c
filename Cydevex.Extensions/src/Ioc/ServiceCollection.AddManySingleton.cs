/*
 * Registers one concrete class as a singleton and then exposes that same object under eleven to
 * fifteen service types, so each interface resolves to one shared instance per service provider.
 * Each overload first adds a descriptor for the concrete type, then one factory descriptor per
 * interface that asks the provider for the concrete type and casts it. Nothing is built at
 * registration time. The concrete object is created on the first resolution of any of its types
 * and reused after that, and each overload returns the collection it was given.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Ioc;

public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Eleven-interface form, which adds twelve descriptors: one for TImplementation and one per
    /// interface. The constraint that TImplementation implements every TInterface makes the
    /// compiler reject a type that lacks one. The class constraints on the interfaces match what
    /// the factory form of AddSingleton demands of its service type.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11>(this IServiceCollection serviceCollection) where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11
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
        // This descriptor must be in the collection when the provider is built, because every
        // factory below resolves TImplementation with GetRequiredService, which throws
        // InvalidOperationException if it is absent. The container builds the instance through its
        // constructor and resolves the constructor's parameters from the same provider.
        serviceCollection.AddSingleton<TImplementation>();
        // The cast fixes the inferred service type to TInterface1; without it the lambda would
        // return TImplementation, and this call would register the concrete type a second time
        // instead of the interface. The generic constraint guarantees the interface, so the cast
        // cannot fail at run time. Example: resolving TInterface1 first runs this factory, which
        // creates and caches the TImplementation singleton, and a later request for TInterface5
        // gets that same object.
        serviceCollection.AddSingleton(provider => (TInterface1)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface2)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface3)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface4)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface5)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface6)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface7)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface8)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface9)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface10)provider.GetRequiredService<TImplementation>());
        // Registrations are appended, not replaced. Calling this method twice for the same types
        // therefore leaves two descriptors per service type, and a single GetRequiredService call
        // resolves through the last one added.
        serviceCollection.AddSingleton(provider => (TInterface11)provider.GetRequiredService<TImplementation>());
        // Returning the same collection lets further registrations chain onto this call.
        return serviceCollection;
    }

    /// <summary>
    /// Twelve-interface form, adding thirteen descriptors; apart from the extra TInterface12
    /// registration, its steps match the eleven-interface overload.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12>(this IServiceCollection serviceCollection) where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12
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
        // The order of these calls does not affect resolution, because the factories run lazily;
        // what matters is that this descriptor exists when the provider is built.
        serviceCollection.AddSingleton<TImplementation>();
        // The factory reads the shared instance from the provider passed in, so sharing holds
        // within one root provider, and two separately built providers each create their own
        // TImplementation.
        serviceCollection.AddSingleton(provider => (TInterface1)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface2)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface3)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface4)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface5)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface6)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface7)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface8)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface9)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface10)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface11)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface12)provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Thirteen-interface form, adding fourteen descriptors: one concrete registration and thirteen
    /// factories.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this IServiceCollection serviceCollection) where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13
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
        // This is the only registration that constructs anything; all thirteen factories below
        // return this object instead of building their own.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton(provider => (TInterface1)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface2)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface3)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface4)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface5)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface6)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface7)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface8)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface9)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface10)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface11)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface12)provider.GetRequiredService<TImplementation>());
        // The container runs each singleton factory once per interface type and caches the result,
        // so the thirteen interface registrations hold thirteen references to one instance rather
        // than thirteen instances.
        serviceCollection.AddSingleton(provider => (TInterface13)provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Fourteen-interface form with fifteen descriptors; resolving any one of TInterface1 to
    /// TInterface14 is enough to create the shared TImplementation.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>(this IServiceCollection serviceCollection) where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14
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
        // If the container cannot construct TImplementation, for instance because a constructor
        // parameter has no registration, the failure appears when the container tries to create
        // the object, not during this call.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton(provider => (TInterface1)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface2)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface3)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface4)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface5)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface6)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface7)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface8)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface9)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface10)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface11)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface12)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface13)provider.GetRequiredService<TImplementation>());
        // Each interface factory gets its object through this one concrete lookup, so the concrete
        // registration's lifetime decides what every interface returns. For example, making the
        // concrete registration transient would give each interface its own separate object, still
        // cached once per interface.
        serviceCollection.AddSingleton(provider => (TInterface14)provider.GetRequiredService<TImplementation>());
        return serviceCollection;
    }

    /// <summary>
    /// Fifteen-interface form, the widest here; it adds sixteen descriptors and follows the same
    /// register-then-forward pattern as the others.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15>(this IServiceCollection serviceCollection) where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15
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
    {
        // Resolving TImplementation directly also returns the shared instance, since every factory
        // below consults this descriptor.
        serviceCollection.AddSingleton<TImplementation>();
        serviceCollection.AddSingleton(provider => (TInterface1)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface2)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface3)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface4)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface5)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface6)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface7)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface8)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface9)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface10)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface11)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface12)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface13)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface14)provider.GetRequiredService<TImplementation>());
        serviceCollection.AddSingleton(provider => (TInterface15)provider.GetRequiredService<TImplementation>());
        // The collection is returned after all sixteen descriptors are added. If the collection
        // argument is null, the first AddSingleton call throws before anything is registered.
        return serviceCollection;
    }
}
