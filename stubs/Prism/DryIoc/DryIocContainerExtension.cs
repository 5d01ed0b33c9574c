// Stands in for Prism 8.1 (Prism.DryIoc.DryIocContainerExtension): the container a Prism application
// creates. It keeps every registration of a service (a single Resolve takes the last one, a
// collection takes all of them in registration order), keeps singletons, instances and transients,
// builds unregistered concrete classes as transients, and picks the longest public constructor whose
// parameters it can all supply. It also answers as an IServiceProvider, so descriptors from an
// IServiceCollection (open generics included) can be poured into it through DryIocAdapter.Populate.
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.DryIoc;

public sealed class DryIocContainerExtension : IContainerExtension, global::DryIoc.IContainer, IServiceProvider,
    IServiceScopeFactory, IServiceScope, IServiceProviderIsService
{
    private sealed class Registration(Type? implementationType, Func<DryIocContainerExtension, object>? factory, bool singleton)
    {
        public readonly Type? ImplementationType = implementationType;
        public readonly Func<DryIocContainerExtension, object>? Factory = factory;
        public readonly bool Singleton = singleton;
        public long Order;
        public bool HasInstance;
        public object? Instance;
        // Singletons of an open generic registration, one per closed service type.
        public Dictionary<Type, object>? ClosedInstances;
    }

    private readonly object _sync = new();
    private readonly Dictionary<(Type Type, string? Name), List<Registration>> _registrations = new();
    private long _order;

    [ThreadStatic] private static HashSet<Type>? t_constructing;
    [ThreadStatic] private static HashSet<Type>? t_probing;

    public DryIocContainerExtension()
    {
        var self = new Registration(null, null, true) { HasInstance = true, Instance = this };
        foreach (var type in new[]
                 {
                     typeof(IContainerExtension), typeof(IContainerProvider), typeof(IContainerRegistry),
                     typeof(global::DryIoc.IContainer), typeof(IServiceProvider), typeof(IServiceScopeFactory),
                     typeof(IServiceProviderIsService)
                 })
            Add(type, null, self);
    }

    public global::DryIoc.IContainer Instance => this;

    #region IContainerRegistry

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        Add(type, null, new Registration(null, null, true) { HasInstance = true, Instance = instance });
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        Add(from, null, new Registration(to, null, true));
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
    {
        Add(type, null, new Registration(null, c => factoryMethod(c), true));
        return this;
    }

    public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes) => RegisterMany(type, serviceTypes, true);

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        Add(from, name, new Registration(to, null, false));
        return this;
    }

    public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes) => RegisterMany(type, serviceTypes, false);

    /// <summary>
    /// One registration shared by every service type, so a singleton is one instance behind all of
    /// them. With no service types given, every interface of the type is used.
    /// </summary>
    private IContainerRegistry RegisterMany(Type type, Type[] serviceTypes, bool singleton)
    {
        if (serviceTypes.Length == 0) serviceTypes = type.GetInterfaces();
        var registration = new Registration(type, null, singleton);
        foreach (var serviceType in serviceTypes) Add(serviceType, null, registration);
        return this;
    }

    public bool IsRegistered(Type type) => FindLast(type, null) is not null;

    /// <summary>
    /// Takes a descriptor of Microsoft.Extensions.DependencyInjection. Scoped services live as long as
    /// the container, like singletons; keyed descriptors are not taken, as nothing resolves by key.
    /// </summary>
    internal void Add(ServiceDescriptor descriptor)
    {
        if (descriptor.IsKeyedService) return;
        var singleton = descriptor.Lifetime != ServiceLifetime.Transient;
        if (descriptor.ImplementationInstance is { } instance)
            Add(descriptor.ServiceType, null, new Registration(null, null, true) { HasInstance = true, Instance = instance });
        else if (descriptor.ImplementationFactory is { } factory)
            Add(descriptor.ServiceType, null, new Registration(null, c => factory(c), singleton));
        else
            Add(descriptor.ServiceType, null, new Registration(descriptor.ImplementationType, null, singleton));
    }

    private void Add(Type type, string? name, Registration registration)
    {
        lock (_sync)
        {
            if (registration.Order == 0) registration.Order = ++_order;
            if (!_registrations.TryGetValue((type, name), out var list))
                _registrations[(type, name)] = list = new List<Registration>();
            list.Add(registration);
        }
    }

    #endregion

    #region IContainerProvider

    public object Resolve(Type type) => Resolve(type, null!);

    /// <summary>
    /// Prism wraps every failure of a resolve in ContainerResolutionException. In this stub only a
    /// type that can be neither found nor built gives one, and errors raised while building, such
    /// as a constructor cycle or a throwing constructor, come through as they are.
    /// </summary>
    public object Resolve(Type type, string name) =>
        TryResolve(type, name, out var value)
            ? value!
            : throw new ContainerResolutionException($"{type} ({name ?? "no name"}) is not registered and cannot be constructed.");

    #endregion

    #region IServiceProvider

    public object? GetService(Type serviceType) => TryResolve(serviceType, null, out var value) ? value : null;

    /// <summary>
    /// DryIoc opens a new scope that keeps its own scoped instances and disposes them, with tracked
    /// disposables, when it ends. Here every scope is the container itself, shares its instances
    /// and disposes nothing.
    /// </summary>
    public IServiceScope CreateScope() => this;

    IServiceProvider IServiceScope.ServiceProvider => this;

    /// <summary>
    /// A scope is the container itself, so ending it ends nothing.
    /// </summary>
    void IDisposable.Dispose()
    {
    }

    public bool IsService(Type serviceType) => CanResolve(serviceType);

    #endregion

    private bool TryResolve(Type type, string? name, out object? value)
    {
        if (FindLast(type, name) is { } registration)
        {
            value = Create(registration, type);
            return true;
        }

        if (name is null && GetItemType(type) is { } itemType)
        {
            var items = All(itemType);
            var array = Array.CreateInstance(itemType, items.Count);
            for (var i = 0; i < items.Count; i++) array.SetValue(Create(items[i], itemType), i);
            value = array;
            return true;
        }

        if (name is null && IsConstructible(type) && SelectConstructor(type) is { } constructor)
        {
            value = Construct(type, constructor);
            return true;
        }

        value = null;
        return false;
    }

    private bool CanResolve(Type type)
    {
        if (FindLast(type, null) is not null || GetItemType(type) is not null) return true;
        if (!IsConstructible(type)) return false;
        var probing = t_probing ??= new HashSet<Type>();
        // A type met again while its own constructor is probed is a cycle: it cannot be built.
        if (!probing.Add(type)) return false;
        try
        {
            return SelectConstructor(type) is not null;
        }
        finally
        {
            probing.Remove(type);
        }
    }

    private Registration? FindLast(Type type, string? name)
    {
        lock (_sync)
        {
            if (_registrations.TryGetValue((type, name), out var list) && list.Count > 0) return list[^1];
            if (type.IsConstructedGenericType &&
                _registrations.TryGetValue((type.GetGenericTypeDefinition(), name), out list) && list.Count > 0)
                return list[^1];
            return null;
        }
    }

    private List<Registration> All(Type type)
    {
        lock (_sync)
        {
            var result = new List<Registration>();
            if (_registrations.TryGetValue((type, null), out var list)) result.AddRange(list);
            if (type.IsConstructedGenericType &&
                _registrations.TryGetValue((type.GetGenericTypeDefinition(), null), out list))
                result.AddRange(list);
            result.Sort((a, b) => a.Order.CompareTo(b.Order));
            return result;
        }
    }

    private object Create(Registration registration, Type serviceType)
    {
        if (registration.HasInstance) return registration.Instance!;
        if (!registration.Singleton) return Build(registration, serviceType);
        lock (registration)
        {
            if (registration.HasInstance) return registration.Instance!;
            if (registration.ImplementationType is { IsGenericTypeDefinition: true })
            {
                registration.ClosedInstances ??= new Dictionary<Type, object>();
                if (!registration.ClosedInstances.TryGetValue(serviceType, out var closed))
                    registration.ClosedInstances[serviceType] = closed = Build(registration, serviceType);
                return closed;
            }

            registration.Instance = Build(registration, serviceType);
            registration.HasInstance = true;
            return registration.Instance;
        }
    }

    private object Build(Registration registration, Type serviceType)
    {
        if (registration.Factory is { } factory) return factory(this);
        var type = registration.ImplementationType!;
        if (type.IsGenericTypeDefinition) type = type.MakeGenericType(serviceType.GetGenericArguments());
        var constructor = SelectConstructor(type)
                          ?? throw new InvalidOperationException($"No public constructor of {type} can be satisfied by the container.");
        return Construct(type, constructor);
    }

    private object Construct(Type type, ConstructorInfo constructor)
    {
        var constructing = t_constructing ??= new HashSet<Type>();
        if (!constructing.Add(type))
            throw new InvalidOperationException($"{type} depends on itself through its constructor parameters.");
        try
        {
            var parameters = constructor.GetParameters();
            var arguments = new object?[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (TryResolve(parameter.ParameterType, null, out var argument)) arguments[i] = argument;
                else if (parameter.HasDefaultValue) arguments[i] = parameter.DefaultValue;
                else
                    throw new InvalidOperationException(
                        $"{type}: parameter '{parameter.Name}' of type {parameter.ParameterType} cannot be resolved.");
            }

            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException is not null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
        finally
        {
            constructing.Remove(type);
        }
    }

    /// <summary>
    /// The public constructor with the most parameters whose parameters are all resolvable or optional.
    /// </summary>
    private ConstructorInfo? SelectConstructor(Type type) =>
        type.GetConstructors()
            .OrderByDescending(c => c.GetParameters().Length)
            .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType)));

    /// <summary>
    /// Prism's DryIoc rules supply Func&lt;T&gt; and Lazy&lt;T&gt; without a registration. Here
    /// delegate types are never built, so a Func&lt;T&gt; parameter needs a registration or a
    /// default value.
    /// </summary>
    private static bool IsConstructible(Type type) =>
        type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !type.IsArray && type != typeof(string) &&
        !typeof(Delegate).IsAssignableFrom(type);

    /// <summary>
    /// The item type of a collection the container fills with every registration of that item.
    /// </summary>
    private static Type? GetItemType(Type type)
    {
        if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
        if (!type.IsConstructedGenericType) return null;
        var definition = type.GetGenericTypeDefinition();
        return definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>) ||
               definition == typeof(IReadOnlyCollection<>) || definition == typeof(IList<>) ||
               definition == typeof(ICollection<>)
            ? type.GetGenericArguments()[0]
            : null;
    }
}
