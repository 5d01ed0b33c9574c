/*
 * Registers one concrete class under its own type and under one to sixteen reference types it
 * implements or derives from, all with transient lifetime, in the Microsoft dependency injection
 * container. Each overload first adds a transient registration of the class itself. It then adds,
 * for each listed type, a transient factory that asks the resolving provider for the class, so
 * every request for a listed type goes through that single class registration. Because both sides
 * are transient, no instance is shared: each request for any listed type builds a new object. The
 * overloads differ only in how many types they forward, and each returns the collection it was
 * given so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;


namespace Cydevex.Extensions.Ioc;


/// <summary>
/// Holds no state. Each method writes straight into the collection passed in, and nothing is built
/// until a provider is created from that collection and a type is requested. Entries are appended
/// with AddTransient rather than TryAdd, so calling an overload twice for the same class leaves
/// duplicate entries. An IEnumerable of a listed type would then yield one object per entry.
/// </summary>
public static class ServiceCollectionAddManyExtension
{
    /// <summary>
    /// Forwards a single type. After this call, requesting either TImplementation or TInterface1
    /// from a built provider returns a new TImplementation each time. The constraint
    /// TImplementation : TInterface1 is what lets the factory's result convert to TInterface1
    /// without a cast.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1
        where TInterface1 : class
    {
        // Lets the container construct the class and fill its constructor parameters from other
        // registrations. The forwarding factory below depends on this entry: without it,
        // GetRequiredService would throw InvalidOperationException on the first request for
        // TInterface1.
        serviceCollection.AddTransient<TImplementation>();
        // The factory runs on every request for TInterface1 and receives the provider doing the
        // resolving, so a request made inside a scope builds TImplementation with that scope's
        // services. It resolves through the container rather than calling new, so constructor
        // injection still applies. A single-service lookup uses the last registration for a type,
        // so a later registration of TImplementation with another lifetime would change what
        // TInterface1 returns.
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        // Returning the same collection lets callers chain further registrations.
        return serviceCollection;
    }


    /// <summary>
    /// Worked example: two forwarded types give three entries. Resolving TInterface1 and then
    /// TInterface2 in one scope runs two factories, each calling GetRequiredService once. The
    /// caller ends up with two different TImplementation objects, even though both came from the
    /// same class registration.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2
        
        where TInterface1 : class
        where TInterface2 : class
    {
        // This entry must stay transient for the forwarding factories to keep handing out fresh
        // objects. If it were registered as a singleton, both listed types would return one shared
        // instance for the life of the provider.
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Three forwarded types give four entries. The order of the Add calls does not affect
    /// resolution, because the factories look up TImplementation only when invoked, after the
    /// provider has been built from the full collection.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3

        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
    {
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Four forwarded types give five entries. Each factory lambda uses only its provider argument
    /// and the type parameters. Its descriptor stores one delegate per listed type, and that
    /// delegate is reused for every request.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4

        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
    {
        // If serviceCollection is null, this first AddTransient call throws ArgumentNullException
        // before anything is added; none of the overloads check the argument themselves.
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }




    /// <summary>
    /// Five forwarded types give six entries. Each listed type also becomes resolvable as an
    /// IEnumerable of that type. There it contributes one element per call of this overload, and
    /// each element is a new TImplementation.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5

        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
    {
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Six forwarded types give seven entries. A listed type may be a base class rather than an
    /// interface, because the constraints only require reference types that TImplementation derives
    /// from. Requests for that base class are then forwarded to the derived class.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6

        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
    {
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Seven forwarded types give eight entries. If the class's constructor needs a service that is
    /// not registered, nothing fails while this method runs; this method performs no checks of its
    /// own. Failures appear from the container once TImplementation has to be built.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this IServiceCollection serviceCollection)
        where TImplementation : class, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7

        where TInterface1 : class
        where TInterface2 : class
        where TInterface3 : class
        where TInterface4 : class
        where TInterface5 : class
        where TInterface6 : class
        where TInterface7 : class
    {
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }




    /// <summary>
    /// Eight forwarded types give nine entries. The constraints do not stop the same type from
    /// being passed twice, which adds two forwarding entries for it. A single-service request then
    /// uses the later entry, which behaves the same as the earlier one.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Nine forwarded types give ten entries. Requesting TImplementation directly and requesting
    /// any listed type build the same kind of object. The only difference is the static type the
    /// caller receives.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }

    /// <summary>
    /// Ten forwarded types give eleven entries. Adding another forwarded type takes three edits: a
    /// type parameter with a class constraint, its name in TImplementation's constraint list, and a
    /// matching AddTransient line. Without the constraint entry, the factory's result would not
    /// convert and the code would not compile.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Eleven forwarded types give twelve entries. A request for a listed type costs one factory
    /// call plus one nested resolution of TImplementation. Every forwarded request therefore builds
    /// the class along the same path as a direct request.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Twelve forwarded types give thirteen entries. The forwarding entries name TImplementation
    /// only through the type argument. Pointing all twelve types at a different class therefore
    /// takes a change at the call site alone.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface12>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Thirteen forwarded types give fourteen entries. No listed type is checked for an existing
    /// registration. If the collection already maps TInterface1 to another class, this call adds a
    /// second entry, and single-service requests for TInterface1 then return TImplementation
    /// because the newer entry wins.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface13>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Fourteen forwarded types give fifteen entries. A singleton that takes one of these types in
    /// its constructor keeps one TImplementation for its whole lifetime. The factory runs only
    /// once, when that singleton is built.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface14>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// Fifteen forwarded types give sixteen entries. The type parameter list wraps onto a second
    /// line, but registration follows the same pattern.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14,
        TInterface15>(this IServiceCollection serviceCollection)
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
        // As in every overload, the class entry is added first and the forwarding entries follow.
        // Each forwarding entry gets its object only through this one.
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface14>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface15>(provider => provider.GetRequiredService<TImplementation>());

        return serviceCollection;
    }


    /// <summary>
    /// The widest overload: sixteen forwarded types give seventeen entries. Forwarding more types
    /// requires calling this and another overload for the same class. That registers
    /// TImplementation twice, so an IEnumerable of TImplementation would then hold two objects per
    /// request.
    /// </summary>
    public static IServiceCollection AddTransientMany<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14,
        TInterface15, TInterface16>(this IServiceCollection serviceCollection)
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
        serviceCollection.AddTransient<TImplementation>();
        serviceCollection.AddTransient<TInterface1>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface2>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface3>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface4>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface5>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface6>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface7>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface8>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface9>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface10>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface11>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface12>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface13>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface14>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface15>(provider => provider.GetRequiredService<TImplementation>());
        serviceCollection.AddTransient<TInterface16>(provider => provider.GetRequiredService<TImplementation>());

        // Returned after all seventeen entries are in place, so a chained call sees the class and
        // every forwarded type already registered.
        return serviceCollection;
    }
}
