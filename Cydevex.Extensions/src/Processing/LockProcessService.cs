/*
 * Allows at most one LockProcess at a time and reports through IsRunning whether one is active.
 * Start fills the slot and hands the process a callback that clears it. Both paths take the same
 * lock.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Processing
{
    public sealed class LockProcessService : ILockProcessService, IDisposable
    {
        private readonly ReactivePropertySlim<LockProcess?> _process;
        private readonly CompositeDisposable _d = new();
        private readonly object _lockObject = new();

        public LockProcessService()
        {
            _process = new ReactivePropertySlim<LockProcess?>().AddTo(_d);
            // IsRunning starts false because the slot starts null, and is true while a process
            // occupies it.
            IsRunning = _process.Select(x => x is not null).ToReadOnlyReactivePropertySlim().AddTo(_d);
        }

        public IReadOnlyReactiveProperty<bool> IsRunning { get; }

        public ILockProcess Start()
        {
            lock (_lockObject)
            {
                // A second Start while one is active throws instead of replacing it.
                if (_process.Value is not null) throw new InvalidOperationException();
                _process.Value = new LockProcess(Action);
                return _process.Value;
            }
        }

        public void Dispose()
        {
            // Cancels any active process before the properties are disposed.
            _process.Value?.Cancel();
            _d.Dispose();
        }

        private void Action(LockProcess process)
        {
            lock (_lockObject)
            {
                // The Equals check stops a callback from an earlier, replaced process from
                // clearing a newer one.
                if (process.Equals(_process.Value)) _process.Value = null;
            }
        }
    }
}
