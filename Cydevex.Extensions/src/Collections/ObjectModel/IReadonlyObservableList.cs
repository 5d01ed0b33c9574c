using System.Collections.Specialized;
using System.ComponentModel;

namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// A read-only list that raises property and collection change events.
/// </summary>
public interface IReadonlyObservableList<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
}
