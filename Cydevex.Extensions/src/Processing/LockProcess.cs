/*
 * Pairs a cancellation source with a callback that runs when the object is disposed, and compares
 * instances by which cancellation source they hold.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Cydevex.Extensions.Processing;

/// <summary>
/// 重複動作を防止するためのクラス
/// </summary>
public sealed class LockProcess : ILockProcess, IEquatable<ILockProcess>
{
    /// <summary>
    /// Receives this instance on Dispose; it runs before the token source is disposed, so it can
    /// still read the token.
    /// </summary>
    private readonly Action<LockProcess> _action;

    public LockProcess(Action<LockProcess> action)
    {
        _action = action;
        CancellationTokenSource = new CancellationTokenSource();
    }

    public CancellationTokenSource CancellationTokenSource { get; }

    public void Cancel()
    {
        if (!CancellationTokenSource.IsCancellationRequested)
            CancellationTokenSource.Cancel();
    }

    public void Dispose()
    {
        _action.Invoke(this);
        CancellationTokenSource.Dispose();
    }

    public bool Equals(ILockProcess? other)
    {
        if (other is null)
            return false;
        return other.CancellationTokenSource.Equals(CancellationTokenSource);
    }
}
