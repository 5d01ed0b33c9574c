/*
 * Turns a collection into an observable that, for each subscriber, calls a caller-supplied
 * callback on the collection's elements and keeps the disposable each call returns in a dictionary
 * keyed by the element. On CollectionChanged, Remove and Replace dispose the old items' entries,
 * Add and Replace subscribe the new items, and Reset disposes everything and subscribes the whole
 * source again. Move changes no subscription. Disposing a subscription first stops listening to
 * the collection and then disposes every cached entry. The first overload takes any sequence and
 * skips nulls; the other two require a collection that both raises change events and enumerates
 * its elements, and the third lets the observer's value type differ from the element type.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Linq;

namespace Cydevex.Extensions.Collections.ObjectModel;

public static class NotifyCollectionChangedHelper
{

    /// <summary>
    ///  <see cref="IEnumerable"/> の要素が持つプロパティの処理を登録します。
    /// </summary>
    /// <typeparam name="TElement"></typeparam>
    /// <param name="s"></param>
    /// <param name="subscribeAction"></param>
    /// <returns></returns>
    public static IObservable<TElement> ObserveElement<TElement>(
        this IEnumerable<TElement> s,
        Func<TElement, IObserver<TElement>, IDisposable> subscribeAction)
    {
        // Built once, outside Observable.Create, so every subscriber starts from this same list.
        var source = s.EnsureReadOnlyList();
        // Null when the sequence raises no change events; then only the elements present at
        // subscribe time are handled.
        var collectionChanged = s as INotifyCollectionChanged;

        return Observable.Create<TElement>(observer =>
        {
            // A separate cache per subscriber, so two subscribers hold their own per-element
            // disposables and disposing one leaves the other intact.
            var subscriptionCache = new Dictionary<object, IDisposable>();

            // リストの中に既に何か入っていた場合Cacheに登録する
            ProcessElements(source.EnsureReadOnlyList(), observer, subscriptionCache);

            // The existing elements are processed before the change stream is attached.
            var disposable = observeCore(collectionChanged, observer, subscriptionCache);
            // Stopping the change stream before clearing the cache means no event handler can add
            // entries after the cache has been emptied.
            return Disposable.Create(() =>
            {
                disposable.Dispose();
                disposeCache<TElement>(subscriptionCache);
            });
        });

        // Returns the subscription to the change stream. The handler runs up to three switches in
        // order, and one event can match more than one of them.
        IDisposable observeCore(
            INotifyCollectionChanged? enumerable,
            IObserver<TElement> observer,
            Dictionary<object, IDisposable> cache)
        {
            if (enumerable != null)
            {
                return enumerable.CollectionChangedAsObservable()
                    .Subscribe(x =>
                    {
                        // Replace hits this switch and the next one, so old items are released
                        // before new ones are added. For example, if a is replaced by an equal a,
                        // the key is removed here and added again below; in the other order,
                        // Dictionary.Add would throw on the duplicate key.
                        switch (x.Action)
                        {
                            case NotifyCollectionChangedAction.Remove:
                            case NotifyCollectionChangedAction.Replace:
                                {
                                    var elements = x.OldItems
                                        ?.OfType<TElement>();

                                    if (elements is not null)
                                    {
                                        foreach (var element in elements)
                                        {
                                            // An element with no cache entry, such as one that was
                                            // never subscribed, is passed over through
                                            // TryGetValue.
                                            if (element is not null
                                                && cache.TryGetValue(element, out var disposable))
                                            {
                                                disposable.Dispose();
                                                cache.Remove(element);
                                            }
                                        }
                                    }

                                    break;
                                }

                            default:
                                break;
                        }

                        switch (x.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                            case NotifyCollectionChangedAction.Replace:
                                {
                                    var elements = x.NewItems
                                        ?.OfType<TElement>();

                                    if (elements is not null)
                                    {
                                        ProcessElements(elements.ToReadOnlyList(), observer, cache);
                                    }

                                    break;
                                }

                            default:
                                break;
                        }

                        // For Reset, the event carries no item lists to trust, so every entry is
                        // disposed and the callback runs again over all of source.
                        switch (x.Action)
                        {
                            case NotifyCollectionChangedAction.Reset:

                                disposeCache<TElement>(cache);

                                ProcessElements(source, observer, cache);
                                break;
                        }
                    }
                );
            }
            else
            {
                // With nothing to listen to, the returned disposable only wraps an empty action.
                return new DelegateDisposable(() => { });
            }
        }

        // Calls the caller's callback for each element and records its disposable under that
        // element. The keys use the element's Equals, so two equal elements in one batch make
        // Dictionary.Add throw.
        void ProcessElements(
            IReadOnlyList<TElement> elements,
            IObserver<TElement> observer,
            Dictionary<object, IDisposable> cache)
        {
            foreach (var item in elements)
            {
                // Nulls are skipped because a Dictionary key cannot be null.
                if (item is null)
                    continue;

                var disposable = subscribeAction(item, observer);
                cache.Add(item, disposable);
            }
        }
    }

    /// <summary>
    ///  <see cref="ObservableCollection" /> の要素が持つプロパティの処理を登録します。
    /// </summary>
    /// <typeparam name="TCollection"></typeparam>
    /// <typeparam name="TElement"></typeparam>
    /// <param name="source"></param>
    /// <param name="subscribeAction"></param>
    public static IObservable<TElement> ObserveElement<TCollection, TElement>(
        TCollection source,
        Func<TElement, IObserver<TElement>, IDisposable> subscribeAction)
        where TElement : class
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
    {
        // Same flow as the first overload, but source is always listened to, and the cache and
        // helpers are locals of each subscription.
        return Observable.Create<TElement>(observer =>
        {
            var subscriptionCache = new Dictionary<object, IDisposable>();

            // リストの中に既に何か入っていた場合Cacheに登録する
            processElements(source!);

            var disposable = source!.CollectionChangedAsObservable()
                .Subscribe(x =>
                {
                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                        case NotifyCollectionChangedAction.Replace:
                            {
                                var elements = x.OldItems
                                    ?.OfType<TElement>();

                                if (elements is not null)
                                {
                                    foreach (var element in elements)
                                    {
                                        // The indexer expects every removed element to have been
                                        // subscribed; an element missing from the cache raises
                                        // KeyNotFoundException.
                                        subscriptionCache[element].Dispose();
                                        subscriptionCache.Remove(element);
                                    }
                                }
                                break;
                            }
                        default:
                            break;
                    }

                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                        case NotifyCollectionChangedAction.Replace:
                            {
                                var elements = x.NewItems
                                    ?.OfType<TElement>();

                                if (elements is not null)
                                {
                                    processElements(elements);
                                }
                                break;
                            }
                        default:
                            break;
                    }

                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Reset:
                            // Reset disposes and clears every entry, then subscribes each element
                            // of source as it stands now.
                            disposeCache();

                            processElements(source);
                            break;
                    }
                });

            // Unsubscribes from the change stream first, so no event arrives while the cache is
            // being torn down.
            return Disposable.Create(() =>
            {
                disposable.Dispose();
                disposeCache();
            });

            // A captured copy of the static helper that works on this subscription's cache.
            void disposeCache()
            {
                foreach (var s in subscriptionCache.Values)
                {
                    s.Dispose();
                }

                subscriptionCache.Clear();
            }

            // Unlike the first overload, items are not null-checked before Dictionary.Add.
            void processElements(IEnumerable<TElement> elements)
            {
                foreach (var item in elements)
                {
                    var disposable = subscribeAction(item, observer);
                    subscriptionCache.Add(item, disposable);
                }
            }
        });
    }

    /// <summary>
    ///  <see cref="ObservableCollection" /> の要素が持つプロパティ変更イベントの処理を登録します。
    /// </summary>
    /// <param name="source"></param>
    /// <param name="subscribeAction">イベント操作時の処理</param>
    public static IObservable<TValue> ObserveElementObservable<TCollection, TElement, TValue>(
        TCollection source,
        Func<TElement, IObserver<TValue>, IDisposable> subscribeAction)
        where TElement : class
        where TCollection : INotifyCollectionChanged, IEnumerable<TElement>
    {
        // Identical flow to the overload above, except the callback gets an observer of TValue, so
        // it can push values derived from an element, such as one of its properties, instead of
        // the element itself.
        return Observable.Create<TValue>(observer =>
        {
            var subscriptionCache = new Dictionary<object, IDisposable>();

            // リストの中に既に何か入っていた場合Cacheに登録する
            processElements(source!);

            var disposable = source!.CollectionChangedAsObservable()
                .Subscribe(x =>
                {
                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                        case NotifyCollectionChangedAction.Replace:
                            {
                                var elements = x.OldItems
                                    ?.OfType<TElement>();

                                if (elements is not null)
                                {
                                    foreach (var element in elements)
                                    {
                                        // A removed element must already be in the cache; the
                                        // indexer throws KeyNotFoundException otherwise.
                                        subscriptionCache[element].Dispose();
                                        subscriptionCache.Remove(element);
                                    }
                                }
                                break;
                            }
                        default:
                            break;
                    }

                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                        case NotifyCollectionChangedAction.Replace:
                            {
                                var elements = x.NewItems
                                    ?.OfType<TElement>();

                                if (elements is not null)
                                {
                                    processElements(elements);
                                }
                                break;
                            }
                        default:
                            break;
                    }

                    switch (x.Action)
                    {
                        case NotifyCollectionChangedAction.Reset:
                            // A Reset rebuilds all subscriptions from source's current contents.
                            disposeCache();

                            processElements(source);
                            break;
                    }
                });

            return Disposable.Create(() =>
            {
                disposable.Dispose();
                disposeCache();
            });

            void disposeCache()
            {
                foreach (var s in subscriptionCache.Values)
                {
                    s.Dispose();
                }

                subscriptionCache.Clear();
            }

            void processElements(IEnumerable<TElement> elements)
            {
                foreach (var item in elements)
                {
                    var disposable = subscribeAction(item, observer);
                    subscriptionCache.Add(item, disposable);
                }
            }
        });
    }

    /// <summary>
    /// Disposes each cached subscription, then clears the dictionary so the next processing pass
    /// can add the same elements again.
    /// </summary>
    private static void disposeCache<TElement>(Dictionary<object, IDisposable> cache)
    {
        foreach (var s in cache.Values)
        {
            s.Dispose();
        }

        cache.Clear();
    }
}
