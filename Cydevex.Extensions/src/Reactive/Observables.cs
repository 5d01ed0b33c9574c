/*
 * Combines boolean streams into single conditions and builds ReactiveCommands whose subscriptions
 * are handed to the caller for disposal. AnyTrue and AnyFalse rely on CombineLatest. They emit
 * nothing until every source has produced a value, and after that they re-evaluate on each new
 * value from any source.
 */
using Reactive.Bindings;
using System.Collections;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Reactive;

public static class Observables
{
    /// <summary>
    /// 引数がすべて true のときだけ true を通知します。
    /// </summary>
    /// <param name="observable">通知対象</param>
    /// <returns>すべて true の場合は true、それ以外は false</returns>
    public static IObservable<bool> AllTrue(params IObservable<bool>[] observable)
        => observable.CombineLatestValuesAreAllTrue();

    /// <summary>
    /// 引数がすべて false のときだけ true を通知します。
    /// </summary>
    /// <param name="observable">通知対象</param>
    /// <returns>すべて false の場合は true、それ以外は false</returns>
    public static IObservable<bool> AllFalse(params IObservable<bool>[] observable)
        => observable.CombineLatestValuesAreAllFalse();

    /// <summary>
    /// Emits true when at least one source's latest value is true; with latest values [true, false]
    /// it emits true.
    /// </summary>
    public static IObservable<bool> AnyTrue(params IObservable<bool>[] observable)
        => observable.CombineLatest(list => list.Any(x => x));

    public static IObservable<bool> AnyFalse(params IObservable<bool>[] observable)
        => observable.CombineLatest(list => list.Any(x => !x));

    public static IObservable<T> Merge<T>(params IObservable<T>[] observable)
        => observable.Merge();
    /// <summary>
    /// Replaces a null inner observable with one that emits defaultValue once and completes, which
    /// keeps a following Switch or Merge from subscribing to null.
    /// </summary>
    public static IObservable<IObservable<T>> DefaultIfNull<T>(this IObservable<IObservable<T>> self, T defaultValue)
        => self.Select(x => x ?? Observable.Return<T>(defaultValue));

    public static IObservable<IObservable<T>> EmptyIfNull<T>(this IObservable<IObservable<T>> self)
        => self.Select(x => x ?? Observable.Empty<T>());

    /// <summary>
    /// ReactiveCommandを作成
    /// </summary>
    /// <param name="canExecute">trueの場合、コマンドを実行可能です</param>
    /// <param name="execute">実行する処理</param>
    /// <returns>ReactiveCommand</returns>
    public static ReactiveCommand CreateCommand(
        this IReadOnlyReactiveProperty<bool> canExecute,
        Action execute,
        ICollection<IDisposable> d)
    {
        var c = canExecute.ToReactiveCommand().AddTo(d);
        c.Subscribe(execute).AddTo(d);
        return c;
    }

    /// <summary>
    /// The command is handed to deffer before the execute subscription is made, so the caller owns
    /// disposal of both, as the collection overload does by adding both to d.
    /// </summary>
    public static ReactiveCommand CreateCommand(
        this IReadOnlyReactiveProperty<bool> canExecute,
        Action execute, Action<IDisposable> deffer)
    {
        var r = canExecute.ToReactiveCommand();
        deffer(r);
        var w = r.Subscribe(execute);
        deffer(w);
        return r;
    }
}
