/*
 * Runs a given action when disposed, and uses a flag to skip the action on later Dispose calls.
 */
namespace Cydevex.Extensions;

public sealed class DelegateDisposable : IDisposable
{
    private readonly Action _action;
    private bool _disposed;

    public DelegateDisposable(Action action)
    {
        _action = action;
    }

    public void Dispose()
    {
        if (_disposed == true)
        {
            return;
        }

        _action.Invoke();

        // The flag is set only after the action returns, so if the action throws, the next Dispose
        // runs it again.
        _disposed = true;
    }
}
