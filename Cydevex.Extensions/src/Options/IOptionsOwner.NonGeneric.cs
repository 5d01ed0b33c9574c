/*
 * Contract for an owner of options that saves, loads and resets them, synchronously or async,
 * copies them to and from a JsonObject, and reports property changes.
 */
using System.ComponentModel;
using System.Text.Json.Nodes;

namespace Cydevex.Extensions.Options;

public interface IOptionsOwner : INotifyPropertyChanged, INotifyPropertyChanging
{
    void Save();

    void Load();

    void Reset();

    Task SaveAsync(CancellationToken cancellationToken);

    Task LoadAsync(CancellationToken cancellationToken);

    Task ResetAsync(CancellationToken cancellationToken);

    void Export(JsonObject json);

    void Import(JsonObject json);
}
