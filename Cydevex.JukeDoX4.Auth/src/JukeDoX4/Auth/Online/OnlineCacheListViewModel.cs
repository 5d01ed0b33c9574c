/*
 * Lists the authenticator's cached online results for a view, turning each entry of InternalCached
 * into an OnlineCacheViewModel that also gets the authenticator. The converted list is added to
 * _d, so disposing this view model releases it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using System.Windows.Controls;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication.Online;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Extensions.WPF.Collection;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;
using Reactive.Bindings;
using Prism.Services.Dialogs;
using Prism.Ioc;
using Cydevex.Extensions.WPF.Controls;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.WPF.Prism.Ioc;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions;
using Cydevex.Extensions.WPF;
namespace Cydevex.JukeDoX4.Auth.Online;

[Disposable("_d")]
public sealed partial class OnlineCacheListViewModel : IHeaderItemAware
{
    [IgnoreDataMember]
    private bool disposedValue;

    public string Header { get; } = "オンライン認証結果一覧";

    public OnlineCacheListViewModel(OnlineAuthenticator onlineActivator)
    {
        CachedAuthenticationData = onlineActivator.InternalCached.ToConverted(x => new OnlineCacheViewModel(x, onlineActivator), true)
                .AddTo(_d)
                .MakeSafeBindable();
    }

    public IReadonlyObservableList<OnlineCacheViewModel> CachedAuthenticationData { get; }

    #region Dispose

    /// <summary>
    /// Guarded by disposedValue, so repeated calls release _d only once.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // When the finalizer calls in, _d is left alone because its contents may already be
            // finalized.
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    ~OnlineCacheListViewModel()
    {
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion Dispose
}
