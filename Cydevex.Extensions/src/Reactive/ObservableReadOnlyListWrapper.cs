/*
 * Wraps a stream of sequences as a read-only observable list that shows the latest sequence
 * emitted. The constructor turns each non-null emission into a read-only list held by a reactive
 * property, seeded from the optional initial sequence. Each new value raises a Reset and an
 * all-properties change. Count, the enumerator and the indexer read that current list. Item-level
 * events from the list itself are never forwarded.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Linq;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Reactive;

/// <summary>
/// IReadonlyObservableList&lt;T&gt;の実装
/// NotifyCollectionChanged.Resetを発火します
/// </summary>
[Disposable("_d")]
public sealed partial class ObservableReadOnlyListWrapper<TElement> :
    IReadonlyObservableList<TElement>
{
    private readonly ReadOnlyReactivePropertySlim<IReadOnlyList<TElement>> _list;

    private static readonly NotifyCollectionChangedEventArgs _reset = ObservableListEventArgsCache.ResetCollectionChanged;
    /// <summary>
    /// An empty property name tells listeners that every property may have changed.
    /// </summary>
    private static readonly PropertyChangedEventArgs _all = new("");

    /// <summary>
    /// With no initial sequence, the property stays null until the source emits.
    /// </summary>
    public ObservableReadOnlyListWrapper(IObservable<IEnumerable<TElement>> observable, IEnumerable<TElement>? initial = null)
    {
        _list = observable
            .Select(x => x is null ? null : x.EnsureReadOnlyList())
            .ToReadOnlyReactivePropertySlim(initial?.EnsureReadOnlyList())
            .AddTo(_d);

        // Every new value from the source raises Reset, so bound views reload the whole list.
        _list.Subscribe(elements =>
        {
            OnCollectionChanged(_reset);
            OnPropertyChanged(_all);
        }).AddTo(_d);
    }

    public IEnumerator<TElement> GetEnumerator()
    {
        if (_list.Value is not null)
        {
            foreach (var item in _list.Value)
            {
                yield return item;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Reports 0 both for an empty list and while no list is held.
    /// </summary>
    public int Count => _list.Value?.Count ?? 0;

    /// <summary>
    /// Throws while no list is present, although Count then reports 0.
    /// </summary>
    public TElement this[int index] => _list.Value is null ? throw new InvalidOperationException() : _list.Value[index];

    public event PropertyChangedEventHandler? PropertyChanged;
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    private void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
    private void OnCollectionChanged(NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);
}
