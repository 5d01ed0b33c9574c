/*
 * Pairs an executable action with a reactive can-execute flag for binding user commands. Both
 * constructors turn the incoming observable into a read-only property owned by _d, and Dispose
 * releases that subscription; the Task overload adapts an async delegate into a synchronous
 * Action.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Modularity;

[DisposableAttribute("_d")]
public sealed class ModelProcedure: IDisposable
{
    #region Constructors

    public ModelProcedure(IObservable<bool> canExecute, Action execute)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        Execute = execute;
    }

    public ModelProcedure(IObservable<bool> canExecute, Func<Task> execute)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        // Execute returns as soon as the task starts; its completion and faults are left to
        // FireAndForget rather than to the caller.
        Execute = () =>
                  {
                      execute().FireAndForget();
                  };
    }

    #endregion

    #region 

    /// <summary>
    /// Shared do-nothing placeholder whose CanExecute comes from AlwaysFalseReactiveProperty; it is
    /// one static instance for every user.
    /// </summary>
    public static ModelProcedure Null = new(AlwaysFalseReactiveProperty.Instance, () =>
    {
    });

    #endregion

    #region From IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Public & Protected Field

    public Action Execute { get; }

    public IReadOnlyReactiveProperty<bool> CanExecute { get; }

    #endregion

    #region Public & Private & Protected Field

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private bool disposedValue;

    #endregion

    #region Finalize Dispose

    /// <summary>
    /// The disposedValue flag makes repeated calls no-ops; the finalizer passes false, so _d is
    /// released only through an explicit Dispose.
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

    ~ModelProcedure()
    {
        Dispose(false);
    }

    #endregion
}
