/*
 * Holds the name of one table column and tells its owning table when a rename actually changes the
 * name; setting the same name again raises nothing and does not notify the table.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cydevex.Extensions.Collections.Table;

public sealed class ObservableColumn : ObservableObject
{
    private string _name;

    public ObservableColumn(ObservableTable table, string name)
    {
        Table = table;
        _name = name;
    }

    [JsonIgnore] public ObservableTable Table { get; }

    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                Table.ColumnChanged(this, value);
            }
        }
    }
}
