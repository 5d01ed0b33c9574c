/*
 * Builds a ReactivePropertySlim whose Value follows a source observable. It does this by
 * subclassing the property to hold the source subscription and release it on disposal.
 */
using Reactive.Bindings;

namespace Cydevex.Extensions.Reactive;

public static class ReactivePropertySlim
{
    public static ReactivePropertySlim<T> ToReactivePropertySlim<T>(
        this IObservable<T> source,
        T? initialValue = default,
        ReactivePropertyMode mode = ReactivePropertyMode.Default,
        IEqualityComparer<T>? equalityComparer = null)
    {
        return new ReactivePropertySlimEx<T>(source, initialValue, mode, equalityComparer);
    }

    private sealed class ReactivePropertySlimEx<T> : ReactivePropertySlim<T>, IDisposable
    {
        private IDisposable? _disposable;

        public ReactivePropertySlimEx(IObservable<T> source, T? initialValue, ReactivePropertyMode mode = ReactivePropertyMode.Default, IEqualityComparer<T>? equalityComparer = null)
            : base(initialValue, mode, equalityComparer)
        {
            _disposable = source.Subscribe(obj =>
            {
                // Values arriving after disposal are dropped rather than assigned to a disposed
                // property.
                if (!IsDisposed)
                    Value = obj;
            });
            // The base Dispose completes its observers, so the source subscription is released through any reference type.
            this.Subscribe(_ => { }, () => _disposable?.Dispose());
        }

        /// <summary>
        /// Releases the source subscription before base.Dispose completes observers, and clearing
        /// _disposable means the completion callback registered in the constructor finds nothing
        /// left to release.
        /// </summary>
        public new void Dispose()
        {
            _disposable?.Dispose();
            _disposable = null;
            base.Dispose();
        }
    }
}
