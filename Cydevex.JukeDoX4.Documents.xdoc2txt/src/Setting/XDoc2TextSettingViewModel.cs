/*
 * View model for the xdoc2txt settings page. It exposes the DLL loader's state and the option
 * owner to bindings. It also routes the Reset and Save commands to the option owner's Reset and
 * Save. The commands are added to _d, so disposing the view model disposes them, while the loader
 * and option owner are passed in and are not disposed here.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Interop;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;


namespace Cydevex.JukeDoX4.Documents.xdoc2txt.Setting;
[Disposable(nameof(_d))]
public sealed partial class XDoc2TextSettingViewModel : IHeaderItemAware, IDisposable
{

    /// <inheritdoc />
    public XDoc2TextSettingViewModel(DllAutoLoader dllAutoLoader, XDoc2TxtOptionOwner settingManager)
    {
        this.DllAutoLoader = dllAutoLoader;
        XDoc2TxtSetting = settingManager;
        // WithSubscribe attaches the handler that runs on each execution; AddTo registers the
        // command for disposal with _d.
        Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
    }

    public string Header { get; } = "xdoc2txt読み込み設定";

    /// <summary>
    /// Exposed whole, so bindings can read Available and FoundDll and call Refresh directly.
    /// </summary>
    public DllAutoLoader DllAutoLoader { get; }


    [IgnoreDataMember]
    private readonly ILogger<XDoc2TextSettingViewModel> _logger = LogManager.CreateLogger<XDoc2TextSettingViewModel>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public XDoc2TxtOptionOwner XDoc2TxtSetting { get; }
    public ReactiveCommand Reset { get; }
    public ReactiveCommand Save { get; }

    public void OnReset()
    {
        XDoc2TxtSetting.Reset();
    }

    private void OnSave()
    {
        XDoc2TxtSetting.Save();
    }

    [IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// リソースの解放
    /// </summary>
    private void Dispose(bool disposing)
    {
        // The flag makes a repeated Dispose a no-op.
        if (!this.disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            this.disposedValue = true;
        }
    }

    ~XDoc2TextSettingViewModel()
    {
        // Passes false so the commands in _d are left alone and only the flag is set.
        Dispose(disposing: false);
    }

    /// <summary>リソース破棄。</summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
