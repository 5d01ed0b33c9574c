/*
 * Registers one class as a singleton and makes it available under several interfaces, so resolving
 * any listed interface gives the same object as resolving the class itself. Each overload first
 * adds the class registration. That registration comes either from a factory that the container
 * runs or from an instance the caller supplies. Each overload then adds one factory registration
 * per interface, and that factory only asks the provider for the class. Because these forwarding
 * registrations are resolved lazily, every interface shares the one class object per service
 * provider. The overloads differ only in how many interfaces they forward and in whether they take
 * a factory or an instance.
 */
namespace Cydevex.Extensions.Ioc;

using System;
using Microsoft.Extensions.DependencyInjection;

public static partial class ServiceCollectionAddManySingletonExtension
{
    /// <summary>
    /// Factory overload for fifteen interfaces. The constraint that the class implements every
    /// listed interface lets each forwarding lambda return the class as that interface without a
    /// cast.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15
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
        // Registers the class with the caller's factory. The factory does not run here. It runs on
        // the first resolution of the class or of any forwarded interface, and its result is then
        // reused for the life of the provider. The discard drops the returned collection, which is
        // the same one that was passed in.
        _ = serviceCollection.AddSingleton(factory);

        // Each forwarder resolves the class instead of calling the factory again, so TInterface1
        // and TInterface2 resolved from one provider are the same object. Registering each
        // interface with the factory directly would instead create one object per interface.
        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface5>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface6>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface7>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface8>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface9>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface10>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface11>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface12>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface13>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface14>((provider) => provider.GetRequiredService<TImplementation>());
        // The last forwarder for this overload. Any interface left out of this list is not
        // resolvable through the container, even though the class implements it.
        _ = serviceCollection.AddSingleton<TInterface15>((provider) => provider.GetRequiredService<TImplementation>());

        // Returns the collection it received, so registrations can be chained.
        return serviceCollection;
    }

    /// <summary>
    /// Same pattern as the fifteen-interface overload with a sixteenth interface added. Any change
    /// to how forwarding works has to be repeated in every overload here by hand.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16>(this IServiceCollection serviceCollection, Func<IServiceProvider, TImplementation> factory)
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
        // The class registration has to stay, because every forwarder below depends on it. Without
        // it, GetRequiredService finds no service for the class, and each interface resolution
        // throws.
        _ = serviceCollection.AddSingleton(factory);

        // Forwarders are evaluated at request time, not here, so their order relative to the class
        // registration does not matter. If this method is called twice for the same class, the
        // provider's last-registration-wins rule makes every forwarder return the object from the
        // later call. Enumerating TInterface1 would then yield that same object twice.
        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface5>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface6>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface7>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface8>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface9>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface10>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface11>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface12>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface13>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface14>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface15>((provider) => provider.GetRequiredService<TImplementation>());
        // Sixteenth forwarder, resolved the same way as the fifteen before it.
        _ = serviceCollection.AddSingleton<TInterface16>((provider) => provider.GetRequiredService<TImplementation>());

        // Hands back the same collection for chaining.
        return serviceCollection;
    }

    /// <summary>
    /// Instance overload for one interface. The caller builds the object, so no factory runs, and
    /// the container hands out exactly this object for both the class and TInterface1.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1
        where TInterface1 : class
    {
        // Registers the given object as the class's singleton. Unlike the factory overloads, the
        // object exists before the provider is built, so any state it holds is already set when
        // the first consumer receives it.
        _ = serviceCollection.AddSingleton(instance);

        // The forwarder goes through the provider rather than capturing the instance in the
        // lambda. This keeps the interface tied to whichever registration for the class is in
        // effect when it is resolved.
        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());

        // Returns the same collection so further registrations can follow.
        return serviceCollection;
    }

    /// <summary>
    /// Two-interface instance overload. For example, AddSingletonMany&lt;Impl, TInterface1,
    /// TInterface2&gt;(obj) adds three descriptors, and resolving Impl, TInterface1 or TInterface2
    /// each returns obj.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2
        where TInterface1 : class
        where TInterface2 : class
    {
        // The instance registration must come from this call or an earlier one, because the
        // forwarders below look up the class by type.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Three-interface instance overload, following the same class-then-forwarders sequence as the
    /// smaller ones.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
    {
        // Supplies the ready-made object as the class registration that the three forwarders read
        // from.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Four-interface instance overload. Each forwarded interface adds one descriptor, so this call
    /// adds five registrations in total.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
    {
        // Registers the caller's object under the class type before the forwarders that depend on
        // it are added.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Five-interface instance overload. Only the length of the type list and the forwarder count
    /// differ from its neighbours.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
    {
        // The single object registered here is what all five interfaces will return.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface5>((provider) => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Six-interface instance overload.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
    {
        // Registers the supplied object under the class type. Each of the six forwarders resolves
        // this registration instead of holding its own copy.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface5>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface6>((provider) => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Seven-interface instance overload, the largest instance variant in this part of the class.
    /// </summary>
    public static IServiceCollection AddSingletonMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this IServiceCollection serviceCollection, TImplementation instance)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7
        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
    {
        // Registers the shared object that all seven forwarders return when resolved.
        _ = serviceCollection.AddSingleton(instance);

        _ = serviceCollection.AddSingleton<TInterface1>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface2>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface3>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface4>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface5>((provider) => provider.GetRequiredService<TImplementation>());
        _ = serviceCollection.AddSingleton<TInterface6>((provider) => provider.GetRequiredService<TImplementation>());
        // Seventh forwarder. Like the others, it resolves the class on demand, so it adds no
        // object of its own.
        _ = serviceCollection.AddSingleton<TInterface7>((provider) => provider.GetRequiredService<TImplementation>());

        // Returns the original collection so the caller can keep chaining registrations.
        return serviceCollection;
    }
}
