/*
 * Holds one arbitrary object in the Data dependency property; as a Freezable it can be declared as
 * a resource and still be a binding target, so other bindings can read Data through it.
 */
using System.Windows;

namespace Cydevex.Extensions.WPF.AttachedBehaviors;

public sealed class BindingProxy: Freezable
{
    /// <summary>
    /// Freezable requires this factory to create new instances, for example when the proxy is
    /// cloned.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new BindingProxy();
    }

    public object Data
    {
        get => GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy), new PropertyMetadata(null));
}
