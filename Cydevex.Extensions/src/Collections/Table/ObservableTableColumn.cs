/*
 * Represents a named column of an observable table. The table link is fixed at construction, and
 * Name raises change notifications when set to a different value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics;

namespace Cydevex.Extensions.Collections.Table
{
    [DebuggerDisplay("{Name}")]
	public class ObservableTableColumn<T> : ObservableObject
	{
		private string _name;
        internal ObservableTableColumn(ObservableTable<T> table, string name)
        {
            Table = table;
            _name = name;
        }

        public ObservableTable<T> Table { get; }

		public string Name 
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}
	}
}
