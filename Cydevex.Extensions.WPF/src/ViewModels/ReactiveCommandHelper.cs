/*
 * Turns a ModelProcedure or StateModelProcedure<T> into a ReactiveCommand. The command's enabled
 * state follows the procedure's CanExecute stream, and each execution calls its Execute.
 */
using System;
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Extensions.WPF.ViewModels;

public static class ReactiveCommandHelper
{
    /// <summary>
    /// 処理からコマンドを作成する。
    /// </summary>
    public static ReactiveCommand ToReactiveCommand(this ModelProcedure modelProcedure, Action<IDisposable> subscriptionHandler)
    {
        var reactiveCommand = modelProcedure.CanExecute.ToReactiveCommand();
        var subscription = reactiveCommand.Subscribe(modelProcedure.Execute);
        // The subscription goes to the caller, who becomes responsible for disposing it; until it
        // is disposed, executing the command keeps invoking the procedure.
        subscriptionHandler(subscription);
        return reactiveCommand;
    }

    /// <summary>
    /// 処理からコマンドを作成する。
    /// </summary>
    public static ReactiveCommand ToReactiveCommand<T>(this StateModelProcedure<T> modelProcedure, Action<IDisposable> subscriptionHandler)
    {
        var reactiveCommand = modelProcedure.CanExecute.ToReactiveCommand();
        var subscription = reactiveCommand.Subscribe(modelProcedure.Execute);
        subscriptionHandler(subscription);
        return reactiveCommand;
    }
}
