/*
 * Represents one row of an ObservableTable<T> as a set of cells keyed by that table's columns. It
 * exposes the same cells two ways: as a dictionary from column to cell, and as a list ordered by
 * the table's column sequence. A private dictionary is kept in step with the shared column
 * collection by subscribing to its change notifications: cells are created for added columns,
 * dropped for removed ones, and rebuilt on reset. Every mutation, whether from a caller or from a
 * column change, is relayed as a CollectionChanged event whose index is the column's position.
 * Disposing the row ends that column subscription.
 */
using CommunityToolkit.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Linq;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace Cydevex.Extensions.Collections.Table
{
    /// <summary>
    /// The row owns no ordering of its own: positional access always goes through Table.Columns, so
    /// the list view and the dictionary view show the same cells in column order.
    /// </summary>
    [DebuggerDisplay("Number = {Number} Count = {Count} DictionaryCount = {_innerObject.Count}")]
    [Cydevex.SourceGenerators.Disposable.Disposable("_d")]
    public class ObservableTableRow<T> : ObservableObject,
        IEnumerable<ObservableTableCell<T>>,
         IDictionary<ObservableTableColumn<T>, ObservableTableCell<T>>,
      ICollection<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>,
      IEnumerable<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>,
      IReadOnlyDictionary<ObservableTableColumn<T>, ObservableTableCell<T>>,
      IReadOnlyCollection<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>,
      IList<ObservableTableCell<T>>,
      IReadOnlyList<ObservableTableCell<T>>,
      INotifyCollectionChanged, IDisposable
    {
        /// <summary>
        /// Holds the subscription to the column collection made in the constructor; disposing it
        /// stops the row from reacting to later column changes.
        /// </summary>
        [IgnoreDataMember]
        protected readonly CompositeDisposable _d = new();
        /// <summary>
        /// Maps each column to its cell. Dictionary order is not used for positions; list-style
        /// members look up cells by walking Columns instead.
        /// </summary>
        private readonly Dictionary<ObservableTableColumn<T>, ObservableTableCell<T>> _innerObject;
        private int _number;
        [IgnoreDataMember]
        private bool disposedValue;

        /// <summary>
        /// Cells are built for the columns that exist at construction time before the subscription
        /// is made, so columns added afterwards arrive only through OnColumnChanged.
        /// </summary>
        internal ObservableTableRow(ObservableTable<T> table)
        {
            Table = table;
            _innerObject = new Dictionary<ObservableTableColumn<T>, ObservableTableCell<T>>();
            foreach (var item in Columns)
            {
                _innerObject.Add(item, new ObservableTableCell<T>(table, this, item));
            }
            // The subscription result goes into _d, which ties its lifetime to this row's Dispose.
            Columns.CollectionChangedAsObservable().Subscribe(OnColumnChanged).AddTo(_d);
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public int Number { get => _number; internal set => SetProperty(ref _number, value); }

        public ObservableTable<T> Table { get; }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        public ObservableTableColumnCollection<T> Columns => Table.Columns;

        /// <summary>
        /// Reports the column count, not the dictionary size; the two can differ after a Remove or
        /// Clear, since those edit only the dictionary and leave the column in place.
        /// </summary>
        public int Count => Columns.Count;

        public bool IsReadOnly => false;

        #region IEnumerable<KeyValuePair<ObservableTableColumn, ObservableTableCell>>

        /// <summary>
        /// Yields pairs in the dictionary's own order, which may not match column order; use the
        /// cell enumerator for positional order.
        /// </summary>
        IEnumerator<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>> IEnumerable<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>.GetEnumerator()
        {
            return _innerObject.GetEnumerator();
        }

        #endregion IEnumerable<KeyValuePair<ObservableTableColumn, ObservableTableCell>>

        #region IDictionary<ObservableTableColumn, ObservableTableCell>

        public ICollection<ObservableTableColumn<T>> Keys => _innerObject.Keys;

        public ICollection<ObservableTableCell<T>> Values => _innerObject.Values;

        public void Add(KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>> item)
        {
            SetCore(item.Key, item.Value);
        }

        public void Clear()
        {
            ClearCore();
        }

        public bool Contains(KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>> item)
        {
            return _innerObject.Contains(item);
        }

        public void CopyTo(KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>)_innerObject).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>> item)
        {
            // Removes only when both key and cell match, because Contains compares the whole pair;
            // a matching key with a different cell returns false without touching the dictionary.
            return Contains(item) && RemoveCore(item.Key);
        }

        public void Add(ObservableTableColumn<T> key, ObservableTableCell<T> value)
        {
            SetCore(key, value);
        }

        public bool ContainsKey(ObservableTableColumn<T> key)
        {
            return _innerObject.ContainsKey(key);
        }

        public bool Remove(ObservableTableColumn<T> key)
        {
            return RemoveCore(key);
        }

        public bool TryGetValue(ObservableTableColumn<T> key, [NotNullWhen(true)] out ObservableTableCell<T> value)
        {
            // The null-forgiving operator only satisfies the NotNullWhen contract; on a miss the
            // out value is the default.
            return _innerObject.TryGetValue(key, out value!);
        }

        public ObservableTableCell<T> this[ObservableTableColumn<T> key]
        {
            get => _innerObject[key];
            set => SetCore(key, value);
        }
        #endregion IDictionary<ObservableTableColumn, ObservableTableCell>

        /// <summary>
        /// Indexing the dictionary by each column throws KeyNotFoundException if a column's cell
        /// was removed through Remove or Clear.
        /// </summary>
        public IEnumerator<ObservableTableCell<T>> GetEnumerator()
        {
            foreach (var column in Columns)
            {
                yield return _innerObject[column];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ObservableTableCell<T>>)this).GetEnumerator();
        }

        #region ICollection<ObservableTableCell>

        /// <summary>
        /// Finds the first entry whose cell equals the item by a linear scan; a default pair has a
        /// null Key, which signals that nothing matched.
        /// </summary>
        public bool Remove(ObservableTableCell<T> item)
        {
            var highpass = _innerObject.FirstOrDefault(x => x.Value.Equals(item));
            if (highpass.Key is null)
            {
                return false;
            }
            return RemoveCore(highpass.Key);
        }

        /// <summary>
        /// Creates a new column through the shared collection and assigns the item to it. SetCore
        /// raises Replace if a cell for that column is already in the dictionary by then, otherwise
        /// Add.
        /// </summary>
        public void Add(ObservableTableCell<T> item)
        {
            var column = Columns.AddNew();
            SetCore(column, item);
        }

        public bool Contains(ObservableTableCell<T> item)
        {
            return _innerObject.ContainsValue(item);
        }

        /// <summary>
        /// Writes cells in column order starting at arrayIndex; for example, three columns with
        /// arrayIndex 2 fill slots 2, 3 and 4. The array must have room, otherwise indexing throws.
        /// </summary>
        public void CopyTo(ObservableTableCell<T>[] array, int arrayIndex)
        {
            foreach (var column in Columns)
            {
                var cell = _innerObject[column];
                array[arrayIndex] = cell;
                arrayIndex++;
            }
        }

        #endregion ICollection<ObservableTableCell>

        #region IList<ObservableTableCell>

        /// <summary>
        /// Returns the position of the first column whose cell equals the item, or -1 when none
        /// does.
        /// </summary>
        public int IndexOf(ObservableTableCell<T> item)
        {
            foreach (var (column, index) in Columns.WithIndex())
            {
                if (_innerObject[column].Equals(item))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the cell of the column already at index rather than shifting later cells, so
        /// valid indexes run from 0 to Count - 1 and no column is created.
        /// </summary>
        public void Insert(int index, ObservableTableCell<T> item)
        {
            var column = GetColumn(index);
            SetCore(column, item);
        }

        public void RemoveAt(int index)
        {
            var column = GetColumn(index);
            RemoveCore(column);
        }

        /// <summary>
        /// Both accessors validate the index through GetColumn, so an index outside 0..Count-1
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public ObservableTableCell<T> this[int index]
        {
            get => _innerObject[GetColumn(index)];
            set => SetCore(GetColumn(index), value);
        }

        #endregion IList<ObservableTableCell>

        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        #region IReadOnlyDictionary<ObservableTableColumn, ObservableTableCell>

        IEnumerable<ObservableTableColumn<T>> IReadOnlyDictionary<ObservableTableColumn<T>, ObservableTableCell<T>>.Keys => _innerObject.Keys;

        IEnumerable<ObservableTableCell<T>> IReadOnlyDictionary<ObservableTableColumn<T>, ObservableTableCell<T>>.Values => _innerObject.Values;
        #endregion IReadOnlyDictionary<ObservableTableColumn, ObservableTableCell>

        /// <summary>
        /// Translates a list position into the column at that position, throwing for negative or
        /// too-large values.
        /// </summary>
        private ObservableTableColumn<T> GetColumn(int index)
        {
            if (index < 0 || index >= Columns.Count)
            {
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(index));
            }
            return Columns[index];
        }

        /// <summary>
        /// Gives the column's position for event arguments and throws if the column is not in the
        /// table's collection.
        /// </summary>
        private int GetIndex(ObservableTableColumn<T> column)
        {
            var index = Columns.IndexOf(column);
            if (index < 0)
            {
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(column));
            }
            return index;
        }

        /// <summary>
        /// Single write path for the dictionary and list setters and both Add overloads, so every
        /// write raises exactly one event.
        /// </summary>
        private void SetCore(ObservableTableColumn<T> itemKey, ObservableTableCell<T> itemValue)
        {
            // Resolved before any change, so a column foreign to the table throws and leaves the
            // dictionary untouched.
            int index = GetIndex(itemKey);

            // An existing entry yields a Replace event carrying old and new cell; for example,
            // setting the column at position 2 reports index 2 with both cells.
            if (_innerObject.TryGetValue(itemKey, out var oldcell))
            {
                _innerObject[itemKey] = itemValue;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, itemValue, oldcell, index));
            }
            else
            {
                _innerObject.Add(itemKey, itemValue);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, itemValue, index));
            }
        }

        /// <summary>
        /// Shared by every Remove path and RemoveAt. It throws for a column not in the table,
        /// returns false when the column has no cell, and only raises Remove after a successful
        /// removal.
        /// </summary>
        private bool RemoveCore(ObservableTableColumn<T> itemKey)
        {
            // Captured before removal because the event must report where the cell sat; the column
            // itself stays in Columns.
            int index = GetIndex(itemKey);
            if (_innerObject.Remove(itemKey, out var oldcell))
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldcell, index));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties only this row's dictionary; the columns remain, so Count is unchanged while
        /// lookups by column now fail.
        /// </summary>
        private void ClearCore()
        {
            _innerObject.Clear();

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Dispatches each column-collection notification to a handler that updates the dictionary
        /// and re-raises an equivalent event with cells in place of columns.
        /// </summary>
        private void OnColumnChanged(NotifyCollectionChangedEventArgs obj)
        {
            switch (obj.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Add and Remove are skipped when their item list is missing or empty, so no
                    // event with an empty payload is raised.
                    var newItems = obj.NewItems?.OfType<ObservableTableColumn<T>>().ToArray();
                    if (newItems is not null && newItems.Length > 0)
                    {
                        OnColumnAdded(newItems, obj.NewStartingIndex);
                    }
                    break;

                // A move changes only column order; the dictionary keeps the same entries, so only
                // an event is needed.
                case NotifyCollectionChangedAction.Move:
                    OnColumnMove(obj);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var oldItems1 = obj.OldItems?.OfType<ObservableTableColumn<T>>().ToArray();
                    if (oldItems1 is not null && oldItems1.Length > 0)
                    {
                        OnColumnRemoved(oldItems1, obj.OldStartingIndex);
                    }
                    break;
                // Handled only when both the old and new item lists are present and non-empty;
                // otherwise the dictionary is left as it was.
                case NotifyCollectionChangedAction.Replace:
                    var oldItems2 = obj.OldItems?.OfType<ObservableTableColumn<T>>().ToArray();
                    if (oldItems2 is not null && oldItems2.Length > 0)
                    {
                        var newItems2 = obj.NewItems?.OfType<ObservableTableColumn<T>>().ToArray();
                        if (newItems2 is not null && newItems2.Length > 0)
                        {
                            OnColumnReplaced(newItems2, oldItems2, obj.NewStartingIndex);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    OnColumnReset();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Creates a fresh cell for each added column and reports them as one Add event at the
        /// columns' starting index.
        /// </summary>
        private void OnColumnAdded(ObservableTableColumn<T>[] newColumns, int index)
        {
            IEnumerable<ObservableTableCell<T>> AddColumns()
            {
                foreach (var column in newColumns)
                {
                    var cell = new ObservableTableCell<T>(Table, this, column);
                    _innerObject[column] = cell;
                    yield return cell;
                }
            }
            // ToArray forces the lazy iterator, so the dictionary is updated before the event is
            // raised.
            var items = AddColumns().ToArray();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index));
        }

        private void OnColumnRemoved(ObservableTableColumn<T>[] oldColumns, int index)
        {
            IEnumerable<ObservableTableCell<T>> RemoveColumns()
            {
                foreach (var column in oldColumns)
                {
                    if (TryGetValue(column, out var cell))
                    {
                        _innerObject.Remove(column);
                        yield return cell;
                    }
                }
            }
            var items = RemoveColumns().ToArray();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, index));
        }

        /// <summary>
        /// New cells are created for the incoming columns first, then cells for the outgoing
        /// columns are removed, and both sets go out in one Replace event at the new starting
        /// index.
        /// </summary>
        private void OnColumnReplaced(ObservableTableColumn<T>[] newColumns, ObservableTableColumn<T>[] oldColumns, int index)
        {
            IEnumerable<ObservableTableCell<T>> ReplaceColumns_new()
            {
                foreach (var column in newColumns)
                {
                    var cell = new ObservableTableCell<T>(Table, this, column);
                    _innerObject[column] = cell;
                    yield return cell;
                }
            }
            IEnumerable<ObservableTableCell<T>> ReplaceColumns_old()
            {
                foreach (var column in oldColumns)
                {
                    if (TryGetValue(column, out var cell))
                    {
                        _innerObject.Remove(column);
                        yield return cell;
                    }
                }
            }

            // Materialised in this order so that the additions happen before the removals.
            var newItems = ReplaceColumns_new().ToArray();
            var olditems = ReplaceColumns_old().ToArray();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItems, olditems, index));
        }

        /// <summary>
        /// Looks up the existing cells for the moved columns and reports both the new and the old
        /// starting index; this throws if a moved column has no cell.
        /// </summary>
        private void OnColumnMove(NotifyCollectionChangedEventArgs obj)
        {
            var movedCells = obj.NewItems!.OfType<ObservableTableColumn<T>>().Select(column => _innerObject[column]).ToArray();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, movedCells, obj.NewStartingIndex, obj.OldStartingIndex));
        }

        private void OnColumnReset()
        {
            // 古くなったCellを破棄してColumnに新規作成

            if (Columns.Count <= 0)
            {
                _innerObject.Clear();

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            // Existing cells are reused for columns still present, and new cells are created for
            // unknown columns. Cells whose column is gone are not carried over.
            var dictionary = new List<KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>>();
            foreach (var item in Columns)
            {
                if (_innerObject.TryGetValue(item, out var cell))
                {
                    dictionary.Add(new KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>(item, cell));
                }
                else
                {
                    dictionary.Add(new KeyValuePair<ObservableTableColumn<T>, ObservableTableCell<T>>(item, new ObservableTableCell<T>(Table, this, item)));
                }
            }
            // Clearing and refilling leaves the dictionary holding exactly the current columns.
            _innerObject.Clear();
            foreach (var item in dictionary)
            {
                _innerObject.Add(item.Key, item.Value);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #region IDisposable

        /// <summary>
        /// Calls the disposing path and suppresses the finalizer, since managed cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls harmless; _d is only touched when called from Dispose, not
        /// from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _d.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called and passes false, so the managed subscription in
        /// _d is not disposed here.
        /// </summary>
        ~ObservableTableRow()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: false);
        }

        #endregion IDisposable
    }
}
