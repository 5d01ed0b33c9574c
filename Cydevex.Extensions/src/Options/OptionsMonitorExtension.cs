/*
 * Turns IOptionsMonitor change callbacks into observables: one starts with the current value, the
 * other carries only later changes.
 */
using System;
using System.Reactive.Linq;
using Microsoft.Extensions.Options;
using Reactive.Bindings.Extensions;

namespace Cydevex.Extensions.Options;

public static class OptionsMonitorExtension
{
    public static IObservable<TOption> ObserveCurrentAndChange<TOption>(this IOptionsMonitor<TOption> self)
    {
        // StartWith takes CurrentValue when this method is called, not at subscription, so a late
        // subscriber first sees the value from call time.
        return Observable.Create<TOption>(observer =>
                          {
                              // OnChange may return null; a no-op disposable stands in so
                              // unsubscribing still has something to dispose.
                              return self.OnChange((option, _) =>
                                                   {
                                                       observer.OnNext(option);
                                                   }) ?? new DelegateDisposable(() =>
                                                                                {
                                                                                });
                          })
                         .StartWith(self.CurrentValue);
    }

    public static IObservable<TOption> ObserveChange<TOption>(this IOptionsMonitor<TOption> self)
    {
        // Emits nothing until the monitor reports a change; the name argument of each callback is
        // dropped.
        return Observable.Create<TOption>(observer =>
                          {
                              return self.OnChange((option, _) =>
                                                   {
                                                       observer.OnNext(option);
                                                   }) ?? new DelegateDisposable(() =>
                                                                                {
                                                                                });
                          });
    }
}
