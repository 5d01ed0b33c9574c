/*
 * Adds a Selected flag whose observable property the toolkit source generator builds from the
 * field.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using CommunityToolkit.Mvvm.ComponentModel;


namespace Cydevex.Extensions.DataStore;

public partial class SelectableItem : ObservableObject
{
    [ObservableProperty]
    private bool _selected;
}
