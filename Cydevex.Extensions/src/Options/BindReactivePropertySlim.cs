/*
 * Wraps a ReactivePropertySlim so that reads, change notifications, subscriptions and error
 * information all come from an inner property fed by a source observable, while writes go to a
 * setter callback instead of being stored. A value written through Value only appears when the
 * source observable emits it. Dispose ends the subscription and then disposes the inner property.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reactive.Subjects;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Options;

internal sealed class BindReactivePropertySlim<T> : IReactiveProperty<T>
{
    private readonly ReactivePropertySlim<T> _inner;
    private readonly Action<T> _setter;
    private readonly IDisposable _disposable;

    public BindReactivePropertySlim(IObservable<T> observable, Action<T> setter)
    {
        _setter = setter;
        _inner = new ReactivePropertySlim<T>();
        // Each emission from the source overwrites the inner value, which raises PropertyChanged
        // and pushes the value to this wrapper's subscribers.
        _disposable = observable.Subscribe(obj => _inner.Value = obj);
    }
    
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add => _inner.PropertyChanged += value;
        remove => _inner.PropertyChanged -= value;
    }
    
    public void ForceNotify()
    {
        _inner.ForceNotify();
    }

    public T Value
    {
        get => _inner.Value;
        // Setting only calls the setter, so the getter keeps returning the old value until the
        // observable emits a new one.
        set => _setter.Invoke(value);
    }

    object? IReactiveProperty.Value
    {
        get => Value;
        // A value of another type fails the cast and throws InvalidCastException.
        set => Value = (T)value!;
    }

    object? IReadOnlyReactiveProperty.Value => ((IReadOnlyReactiveProperty)_inner).Value;

    public IObservable<IEnumerable> ObserveErrorChanged => ((IHasErrors)_inner).ObserveErrorChanged;

    public IObservable<bool> ObserveHasErrors => ((IHasErrors)_inner).ObserveHasErrors;
        
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return _inner.Subscribe(observer);
    }

    public void Dispose()
    {
        // The subscription is ended first, so a late emission cannot write into the already
        // disposed inner property.
        _disposable.Dispose();
        _inner.Dispose();
    }

    T? IReadOnlyReactiveProperty<T>.Value => _inner.Value;
    public IEnumerable GetErrors(string? propertyName)
    {
        return ((INotifyDataErrorInfo)_inner).GetErrors(propertyName);
    }

    public bool HasErrors => ((INotifyDataErrorInfo)_inner).HasErrors;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged
    {
        add => ((INotifyDataErrorInfo)_inner).ErrorsChanged += value;
        remove => ((INotifyDataErrorInfo)_inner).ErrorsChanged -= value;
    }
}
