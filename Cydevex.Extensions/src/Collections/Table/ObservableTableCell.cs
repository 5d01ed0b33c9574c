/*
 * Represents one cell of an observable table, bound to its table, row and column. Its Value raises
 * change notifications through ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics;

namespace Cydevex.Extensions.Collections.Table
{
    [DebuggerDisplay("{Value} Row={Row} Column={Column}")]
	public class ObservableTableCell<T> : ObservableObject
	{
		private T _value;

        /// <summary>
        /// The internal constructors leave cell creation to this assembly. Debug.Assert runs only
        /// in debug builds and checks that the row and column share the table.
        /// </summary>
        internal ObservableTableCell(ObservableTable<T> table, ObservableTableRow<T> row, ObservableTableColumn<T> column)
        {
            Debug.Assert(row.Table == table && row.Table == column.Table);
            Table = table;
            Row = row;
            Column = column;
            _value = default!;
        }
        internal ObservableTableCell(ObservableTable<T> table, ObservableTableRow<T> row, ObservableTableColumn<T> column, T value)
        {
            Debug.Assert(row.Table == table && row.Table == column.Table);
            Table = table;
            Row = row;
            Column = column;
            _value = value;
        }

        public ObservableTable<T> Table { get; }
		public ObservableTableRow<T> Row { get; }

		public ObservableTableColumn<T> Column { get; }

		public T Value 
		{
			get => _value;
			// SetProperty raises notifications only when the new value differs by the default
			// equality comparer.
			set => SetProperty(ref _value, value);
		}
	}
}
