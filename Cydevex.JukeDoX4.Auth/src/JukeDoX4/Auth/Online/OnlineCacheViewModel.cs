/*
 * Wraps one cached online authentication entry for display and removal: the constructor builds a
 * caption from the entry's registration and a Remove command that is enabled only while the
 * authenticator's InternalCached collection still holds the entry. Running Remove deletes the
 * entry from that collection, and the resulting change notification disables the command. The
 * command's subscriptions are collected in _d and released on Dispose.
 */
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX4.Authentication.Online;
using Cydevex.SourceGenerators.Disposable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Cydevex.Extensions.IO;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions;
namespace Cydevex.JukeDoX4.Auth.Online;

[Disposable("_d")]
public sealed partial class OnlineCacheViewModel
{
    [IgnoreDataMember]
    private bool disposedValue;

    public OnlineCacheViewModel(OnlineCachedAuthenticationData authenticationData, OnlineAuthenticator onlineAuthenticator)
    {
        AuthenticationData = authenticationData;
        OnlineAuthenticator = onlineAuthenticator;
        // Each collection change re-checks membership, and StartWith supplies the enabled state
        // before any change has occurred.
        Remove = onlineAuthenticator.InternalCached
            .ToCollectionChanged<OnlineCachedAuthenticationData>()
            .Select(_ => onlineAuthenticator.InternalCached.Contains(authenticationData))
            .StartWith(onlineAuthenticator.InternalCached.Contains(authenticationData))
            .ToReactiveCommand(true)
            .WithSubscribe(TryRemoveCache)
            .AddTo(_d);

        // A null Grade shows as 不明, and the expiration is converted to local time before being
        // formatted as yyyy/MM/dd.
        Display = $"製品グレード{AuthenticationData.Registration.Grade?.Name ?? "不明"} 有効期限{AuthenticationData.Registration.Expiration.LocalDateTime:yyyy/MM/dd}まで";
    }

    public OnlineCachedAuthenticationData AuthenticationData { get; }
    public OnlineAuthenticator OnlineAuthenticator { get; }
    public string Display { get; }
    public ReactiveCommand Remove { get; }

    private void TryRemoveCache()
    {
        if (OnlineAuthenticator.InternalCached.Contains(AuthenticationData))
        {
            OnlineAuthenticator.InternalCached.Remove(AuthenticationData);
        }
    }

    #region Dispose ...

    /// <summary>
    /// The subscriptions in _d are released only on the explicit Dispose path; the finalizer path
    /// only sets the flag.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~OnlineCacheViewModel()
    {
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion ...
}
