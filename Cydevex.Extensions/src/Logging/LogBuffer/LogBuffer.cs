/*
 * Collects BufferedLogEntry items in an observable list; both dispose methods do nothing, and
 * Instance is one shared buffer created with the class.
 */
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Extensions.Logging.LogBuffer;

public sealed class LogBuffer : IAsyncDisposable, IDisposable
{
    public LogBuffer()
    {
        Collection = new ObservableLockList<BufferedLogEntry>();
    }

    public static LogBuffer Instance { get; } = new();

    public ObservableLockList<BufferedLogEntry> Collection { get; }

    public ValueTask DisposeAsync()
    {
        return default;
    }

    public void Dispose()
    {
    }

    public void Post(BufferedLogEntry le)
    {
        // Called from a processor's background loop, so additions happen on that thread.
        Collection.Add(le);
    }
}
