/*
 * Lets a caller register one implementation type under one to sixteen service types in a single
 * generic call. The RegisterEx overloads pass their type arguments to Prism's RegisterMany, which
 * registers a transient service. The RegisterSingletonEx overloads go to RegisterManySingleton
 * instead, so every listed service type resolves to one shared instance. Each overload is a
 * one-line expression body and holds no state. The where clause makes the compiler reject any call
 * whose implementation type does not derive from or implement every listed type, and the type
 * arguments reach the Type list in the order they are written.
 */
using Prism.Ioc;

namespace Cydevex.Extensions.WPF.Ioc
{
    /// <summary>
    /// Static extension class on IContainerRegistry, so calls read container.RegisterEx&lt;Impl,
    /// IA&gt;() where registrations are made; the two method families mirror each other overload
    /// for overload, one for each count of service types from 1 to 16.
    /// </summary>
    public static class ContainerRegistryRegisterManyExtension
    {
        /// <summary>
        /// Smallest case: RegisterEx&lt;Foo, IFoo&gt;() becomes
        /// RegisterMany&lt;Foo&gt;(typeof(IFoo)), a transient registration of Foo under IFoo alone,
        /// so each Resolve&lt;IFoo&gt;() builds a new Foo.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1));

        /// <summary>
        /// Two service types: RegisterEx&lt;Foo, IA, IB&gt;() passes IA and IB; resolving IA and
        /// then IB yields two distinct transient Foo objects, not one shared instance.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2));

        /// <summary>
        /// Three service types; the where clause lists all three, so a call such as
        /// RegisterEx&lt;Foo, IA, IB, IC&gt;() fails to compile unless Foo converts to IA, IB and
        /// IC.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3));

        /// <summary>
        /// Four service types passed in declaration order; nothing here checks for duplicates, so
        /// the same interface given twice is handed to RegisterMany twice.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4));

        /// <summary>
        /// Five service types; like every overload here it returns void, so unlike
        /// RegisterServiceProviderInterop it cannot be chained and each registration is a separate
        /// statement.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5));

        /// <summary>
        /// Six service types, forwarded unchanged; the type arguments are fixed at compile time, so
        /// a set chosen at run time has to call RegisterMany directly with its own Type list.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6));

        /// <summary>
        /// Seven service types; the implementation is always the first type argument and becomes
        /// the generic argument of RegisterMany, while the remaining seven become the Type list.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7));

        /// <summary>
        /// Eight service types, nine type arguments in all; adding one more service type to a call
        /// means moving to the next overload, with ten.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8));

        /// <summary>
        /// Nine service types; for RegisterEx&lt;Foo, I1, ..., I9&gt;() the list holds exactly nine
        /// entries, with I1 first and I9 last.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9));

        /// <summary>
        /// Ten service types; all ten map to the same implementation, so resolving I1 or I10 builds
        /// the same concrete type, a fresh object each time.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10));

        /// <summary>
        /// Eleven service types; the body has the same shape as the one-interface overload, and
        /// only the list of typeof arguments is longer.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11));

        /// <summary>
        /// Twelve service types; because every overload shares the name RegisterEx, the compiler
        /// picks this one purely by counting the thirteen type arguments supplied.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12));

        /// <summary>
        /// Thirteen service types. No type argument can be inferred, since there is no value
        /// parameter of those types, so all fourteen must be written out at the call.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13));

        /// <summary>
        /// Fourteen service types, passed as fourteen separate typeof arguments to RegisterMany.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14));

        /// <summary>
        /// Fifteen service types; the constraint is checked per type argument, so a single
        /// unimplemented interface among the fifteen is enough to reject the call at compile time.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14), typeof(TInterface15));

        /// <summary>
        /// Largest transient overload, with sixteen service types; a seventeenth has no generic
        /// form in this class and needs RegisterMany with an explicit Type list.
        /// </summary>
        public static void RegisterEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16 =>
            container.RegisterMany<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14), typeof(TInterface15), typeof(TInterface16));

        /// <summary>
        /// Singleton counterpart of the one-interface RegisterEx: RegisterSingletonEx&lt;Foo,
        /// IFoo&gt;() goes to RegisterManySingleton, so repeated Resolve&lt;IFoo&gt;() calls return
        /// the same Foo.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1));

        /// <summary>
        /// Two service types sharing one instance: after RegisterSingletonEx&lt;Foo, IA, IB&gt;(),
        /// Resolve&lt;IA&gt;() and Resolve&lt;IB&gt;() return the same Foo object, unlike with the
        /// transient two-type overload.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2));

        /// <summary>
        /// Three service types on one singleton; state held by the instance is visible through all
        /// three interfaces, since they all refer to one object.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3));

        /// <summary>
        /// Four service types; once the shared instance exists it is reused for whichever of the
        /// four is resolved.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4));

        /// <summary>
        /// Five service types, handed to RegisterManySingleton in the order they are written.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5));

        /// <summary>
        /// Six service types; the implementation, not any of the six interfaces, is the generic
        /// argument to RegisterManySingleton, so it is the concrete type the container constructs.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6));

        /// <summary>
        /// Seven service types, with one shared object behind all of them.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7));

        /// <summary>
        /// Eight service types; choosing RegisterSingletonEx over RegisterEx changes only the
        /// lifetime, and the list of service types is built the same way.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8));

        /// <summary>
        /// Nine service types behind one instance; resolving the first and the ninth therefore
        /// gives reference-equal objects.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9));

        /// <summary>
        /// Ten service types; the compile-time constraint is the only check here, and no run-time
        /// type test runs before the call.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10));

        /// <summary>
        /// Eleven service types; the eleven typeof expressions map one to one onto TInterface1
        /// through TInterface11.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11));

        /// <summary>
        /// Twelve service types, each tied to the single instance that RegisterManySingleton keeps.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12));

        /// <summary>
        /// Thirteen service types sharing one instance; a type argument repeated in the list is
        /// passed twice, since this code does not filter it.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13));

        /// <summary>
        /// Fourteen service types; this overload differs from its neighbours only in arity.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14));

        /// <summary>
        /// Fifteen service types, all mapped to one shared object.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14), typeof(TInterface15));

        /// <summary>
        /// Largest singleton overload, with sixteen service types; more than that has no generic
        /// form here and needs RegisterManySingleton with an explicit list.
        /// </summary>
        public static void RegisterSingletonEx<TImplementation, TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16>(this global::Prism.Ioc.IContainerRegistry container) where TImplementation : TInterface1, TInterface2, TInterface3, TInterface4, TInterface5, TInterface6, TInterface7, TInterface8, TInterface9, TInterface10, TInterface11, TInterface12, TInterface13, TInterface14, TInterface15, TInterface16 =>
            container.RegisterManySingleton<TImplementation>(typeof(TInterface1), typeof(TInterface2), typeof(TInterface3), typeof(TInterface4), typeof(TInterface5), typeof(TInterface6), typeof(TInterface7), typeof(TInterface8), typeof(TInterface9), typeof(TInterface10), typeof(TInterface11), typeof(TInterface12), typeof(TInterface13), typeof(TInterface14), typeof(TInterface15), typeof(TInterface16));
    }
}
