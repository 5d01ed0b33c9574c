/*
 * Options monitor that also pushes values to IObservable subscribers and raises property-changing
 * and property-changed events, with Save, Load and Reset in synchronous and cancellable async
 * forms.
 */
using System.ComponentModel;
using Microsoft.Extensions.Options;

namespace Cydevex.Extensions.Options;

public interface IOptionsOwner<TOption> : IOptionsMonitor<TOption>, IObservable<TOption>,
    INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Hides the getter-only IOptionsMonitor member so that the value can be assigned.
    /// </summary>
    new TOption CurrentValue { get; set; }

    #region 同期

    void Save();
    
    void Load();

    void Reset();

    #endregion

    #region 非同期

    Task SaveAsync(CancellationToken cancellationToken);
    
    Task LoadAsync(CancellationToken cancellationToken);

    Task ResetAsync(CancellationToken cancellationToken);
    
    #endregion
}
