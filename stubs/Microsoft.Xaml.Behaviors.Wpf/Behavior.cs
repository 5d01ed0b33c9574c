// Stand-in for the package Microsoft.Xaml.Behaviors.Wpf (not served here): the Behavior base
// classes with Attach/Detach and the OnAttached/OnDetaching hooks the project overrides.
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

public interface IAttachedObject
{
    DependencyObject AssociatedObject { get; }
    void Attach(DependencyObject dependencyObject);
    void Detach();
}

public abstract class Behavior : Animatable, IAttachedObject
{
    private readonly Type _associatedType;
    private DependencyObject? _associatedObject;

    internal Behavior(Type associatedType)
    {
        _associatedType = associatedType;
    }

    protected DependencyObject AssociatedObject => _associatedObject!;

    DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

    protected Type AssociatedType => _associatedType;

    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, _associatedObject))
            return;
        if (_associatedObject is not null)
            throw new InvalidOperationException("The behavior is already attached to another object.");
        if (dependencyObject is not null && !_associatedType.IsInstanceOfType(dependencyObject))
            throw new InvalidOperationException($"The behavior needs an object of type {_associatedType}.");

        WritePreamble();
        _associatedObject = dependencyObject;
        WritePostscript();
        // The library also raises an AssociatedObjectChanged event when attaching and detaching,
        // but this stub has no such event.
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        WritePreamble();
        _associatedObject = null;
        WritePostscript();
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected override Freezable CreateInstanceCore()
    {
        return (Freezable)Activator.CreateInstance(GetType())!;
    }
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior() : base(typeof(T))
    {
    }

    protected new T AssociatedObject => (T)base.AssociatedObject;
}
