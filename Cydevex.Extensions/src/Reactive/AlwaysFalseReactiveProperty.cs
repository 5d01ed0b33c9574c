/*
 * A read-only reactive bool fixed at false and shared through a single instance. Each subscriber
 * receives false once, when it subscribes, and is sent nothing afterwards.
 */
using System;
using System.ComponentModel;
using Reactive.Bindings;

namespace Cydevex.Extensions.Reactive;

public sealed class AlwaysFalseReactiveProperty : IReadOnlyReactiveProperty<bool>
{
    private AlwaysFalseReactiveProperty()
    {
    }

    public static IReadOnlyReactiveProperty<bool> Instance { get; } = new AlwaysFalseReactiveProperty();

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool Value => false;

    object? IReadOnlyReactiveProperty.Value => Value;

    public IDisposable Subscribe(IObserver<bool> observer)
    {
        // The constant is pushed synchronously, so the observer already has its value before
        // Subscribe returns.
        observer.OnNext(false);
        return System.Reactive.Disposables.Disposable.Empty;
    }

    public void Dispose()
    {
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }
}
