/*
 * Command wrapper that adds a reactive State value to an action and its can-execute flag. Two
 * constructors keep a fixed state in a ReactivePropertySlim; the other two follow a state
 * observable, starting from initState. Every reactive property created here is added to _d and
 * released together by Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Modularity;

/// <summary>
///     模型过程，用于响应用户命令
/// </summary>
[DisposableAttribute("_d")]
public sealed class StateModelProcedure<TState>: IDisposable
{
    #region Constructors

    public StateModelProcedure(IObservable<bool> canExecute, Action execute, TState state)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        Execute = execute;
        // The state sits in a writable ReactivePropertySlim but is exposed only through the
        // read-only interface, and nothing in this class sets it again after construction.
        State = new ReactivePropertySlim<TState>(state).AddTo(_d);
    }

    public StateModelProcedure(IObservable<bool> canExecute, Func<Task> execute, TState state)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        // The task is started and passed to FireAndForget; Execute returns without waiting for it.
        Execute = () =>
                  {
                      execute()
                         .FireAndForget();
                  };
        State = new ReactivePropertySlim<TState>(state).AddTo(_d);
    }

    public StateModelProcedure(IObservable<bool> canExecute, Action execute,
                               TState initState, IObservable<TState> state)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        Execute = execute;
        // State reads initState until the observable emits, e.g. initState 0 followed by emissions
        // 3 and 5 gives 0, then 3, then 5.
        State = state.ToReadOnlyReactivePropertySlim(initState)
                     .AddTo(_d);
    }

    public StateModelProcedure(IObservable<bool> canExecute, Func<Task> execute,
                               TState initState, IObservable<TState> state)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        Execute = () =>
                  {
                      execute()
                         .FireAndForget();
                  };
        State = state.ToReadOnlyReactivePropertySlim(initState)
                     .AddTo(_d);
    }

    #endregion

    #region From IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Public & Private & Protected Field

    /// <summary>
    ///     执行
    /// </summary>
    public Action Execute { get; }

    /// <summary>
    ///     可执行
    /// </summary>
    public IReadOnlyReactiveProperty<bool> CanExecute { get; }

    /// <summary>
    ///     状态
    /// </summary>
    public IReadOnlyReactiveProperty<TState> State { get; }

    #endregion

    #region Public & Private & Protected Field

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private bool disposedValue;

    #endregion

    #region Finalize Dispose

    /// <summary>
    /// Repeated calls return early; the finalizer's false argument skips _d, leaving managed
    /// objects alone.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if(disposedValue)
        {
            return;
        }

        if(disposing)
        {
            _d.Dispose();
        }

        disposedValue = true;
    }

    ~StateModelProcedure()
    {
        Dispose(false);
    }

    #endregion
}
