/*
 * Command wrapper like ModelProcedure whose action takes a TParameter. CanExecute is a read-only
 * property built from the given observable and owned by _d. Bind fixes a parameter and yields a
 * parameterless ModelProcedure whose flag combines this procedure's CanExecute with a
 * per-parameter condition.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.Modularity;

[DisposableAttribute("_d")]
public sealed class ParameterizedModelProcedure<TParameter>: IDisposable
{
    #region Constructors

    public ParameterizedModelProcedure(IObservable<bool> canExecute, Action<TParameter> execute)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        Execute = execute;
    }

    public ParameterizedModelProcedure(IObservable<bool> canExecute, Func<TParameter, Task> execute)
    {
        CanExecute = canExecute.ToReadOnlyReactivePropertySlim()
                               .AddTo(_d);
        // The async delegate is started and handed to FireAndForget, so Execute returns before the
        // task finishes.
        Execute = parameter =>
                  {
                      execute(parameter)
                         .FireAndForget();
                  };
    }

    #endregion

    #region 

    public static ParameterizedModelProcedure<TParameter> Null = new(AlwaysFalseReactiveProperty.Instance,
                                                                     _ =>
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

    #region Public & Private & Protected Field

    public IReadOnlyReactiveProperty<bool> CanExecute { get; }

    public Action<TParameter> Execute { get; }

    public ModelProcedure Bind(TParameter parameter)
    {
        // Observable.Return(true) makes the extra condition neutral, leaving CanExecute alone to
        // decide.
        return Bind(parameter, Observable.Return(true));
    }

    public ModelProcedure Bind(TParameter parameter, IObservable<bool> canExecuteParameter)
    {
        // The returned ModelProcedure owns its own subscription to the combined flag and must be
        // disposed separately; disposing this instance does not release it. The lambda reads
        // Execute when it runs and passes the bound value to this procedure's action.
        return new(Observables.AllTrue(CanExecute, canExecuteParameter), () => Execute(parameter));
    }

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private bool disposedValue;

    #endregion

    #region Finalize Dispose

    /// <summary>
    /// Guarded by disposedValue; only the disposing path releases _d.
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

    ~ParameterizedModelProcedure()
    {
        Dispose(false);
    }

    #endregion
}
