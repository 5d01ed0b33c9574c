/*
 * Holds the text of one table cell, starting as an empty string, and tells its owning table
 * whenever a set actually changes the text, which makes the table raise Modified.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cydevex.Extensions.Collections.Table;

public sealed class ObservableCell : ObservableObject
{
    private string? _textValue;

    public ObservableCell(ObservableTable table)
    {
        Table = table;
        _textValue = "";
    }

    [JsonIgnore] public ObservableTable Table { get; }

    public string? TextValue
    {
        get => _textValue;
        set
        {
            if (SetProperty(ref _textValue, value))
            {
                Table.CellUpdated(this, value);
            }
        }
    }
}
