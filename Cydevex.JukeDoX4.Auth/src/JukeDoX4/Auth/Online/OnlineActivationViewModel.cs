/*
 * Presents an OnlineAuthenticator to a view. The serial-code detail and result properties are the
 * authenticator's own objects, passed through, and Activate runs the authenticator's
 * authentication when CanAuthenticate allows, with a wait cursor meanwhile. The command and its
 * subscription are added to _d, which Dispose releases once.
 */
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Ioc;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions.WPF.Controls;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication.Online;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Extensions.IO;
using Cydevex.Extensions;
using Cydevex.Extensions.WPF;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using Prism.Services.Dialogs;
namespace Cydevex.JukeDoX4.Auth.Online;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class OnlineActivationViewModel : IHeaderItemAware
{
    [IgnoreDataMember]
    private bool disposedValue;

    public string Header { get; } = "オンライン認証";

    public OnlineActivationViewModel(OnlineAuthenticator onlineActivator)
    {
        OnlineActivator = onlineActivator;
        SerialCodeDetail = onlineActivator.SerialCodeDetail;
        Result = onlineActivator.Result;
        // The command starts enabled and then follows each value CanAuthenticate emits.
        Activate = onlineActivator.CanAuthenticate.ToReactiveCommand(true)
            .WithSubscribe(async () =>
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    await onlineActivator.AuthenticateAsync();
                }
                finally
                {
                    // Resetting in finally means a thrown authentication does not leave the wait
                    // cursor over the whole application.
                    Mouse.OverrideCursor = null;
                }
            }, d => d.AddTo(_d))
            .AddTo(_d);
    }

    public OnlineAuthenticator OnlineActivator { get; }

    public ReadOnlyReactivePropertySlim<string> SerialCodeDetail { get; }

    public ReactivePropertySlim<string> Result { get; }

    public ReactiveCommand Activate { get; }

    #region Dispose ...

    private void Dispose(bool disposing)
    {
        // This flag makes a second Dispose, or the finalizer after Dispose, do nothing.
        if (!disposedValue)
        {
            // On the finalizer path _d is not touched, since its contents may already have been
            // finalized.
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~OnlineActivationViewModel()
    {
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
        GC.SuppressFinalize(this);
    }

    #endregion ...
}
