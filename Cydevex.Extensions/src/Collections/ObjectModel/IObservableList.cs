namespace Cydevex.Extensions.Collections.ObjectModel;

/// <summary>
/// A writable list that raises property and collection change events.
/// </summary>
public interface IObservableList<T> : IList<T>, IReadonlyObservableList<T>, IRichList<T>
{
    new int Count { get; }

    new T this[int index] { get; set; }
}
