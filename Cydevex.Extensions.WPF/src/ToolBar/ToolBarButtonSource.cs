/*
 * Holds one toolbar button's label, icon, tooltip and command as read-only reactive values for
 * binding. The first constructor forwards a ModelProcedure's CanExecute and Execute to the second
 * constructor. The second builds the command from that can-execute stream and action. The third
 * takes a ready-made command. Each constructor registers the reactive properties with _d for
 * disposal.
 */
using System;
using System.Reactive;
using System.Windows.Input;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Modularity;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Extensions.WPF.ToolBar;

/// <summary>
/// ツールバーボタン情報
/// </summary>
[Disposable("_d")]
public sealed partial record ToolBarButtonSource : IToolBarSource
{
    /// <summary>
    /// ラベル
    /// </summary>
    public IReadOnlyReactiveProperty<string> Label { get; }

    /// <summary>
    /// アイコン
    /// </summary>
    public IReadOnlyReactiveProperty<object> Icon { get; }

    /// <summary>
    /// ツールチップ
    /// </summary>
    public IReadOnlyReactiveProperty<string> ToolTip { get; }

    /// <summary>
    /// コマンド
    /// </summary>
    public ICommand Command { get; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ToolBarButtonSource(string label, object icon, string toolTip, ModelProcedure modelProcedure)
        : this(label, icon, toolTip, modelProcedure.CanExecute, modelProcedure.Execute)
    {}

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ToolBarButtonSource(string label, object icon, string toolTip, IObservable<bool> canExecute, Action execute)
    {
        // Each property wraps the constructor argument in a ReactivePropertySlim, and AddTo puts
        // it in _d so it is disposed with the record.
        Label = new ReactivePropertySlim<string>(label).AddTo(_d);
        Icon = new ReactivePropertySlim<object>(icon).AddTo(_d);
        ToolTip = new ReactivePropertySlim<string>(toolTip).AddTo(_d);
        // The command's CanExecute follows the latest value from canExecute, and WithSubscribe
        // calls execute on each invocation; AddTo ties the command and its subscription to the
        // record's disposal.
        Command = canExecute.ToReactiveCommand().WithSubscribe(execute).AddTo(_d);
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ToolBarButtonSource(string label, object icon, string toolTip, ICommand command)
    {
        Label = new ReactivePropertySlim<string>(label).AddTo(_d);
        Icon = new ReactivePropertySlim<object>(icon).AddTo(_d);
        ToolTip = new ReactivePropertySlim<string>(toolTip).AddTo(_d);
        // The supplied command is not added to _d, so disposing this record leaves the command to
        // its creator.
        Command = command;
    }
}
