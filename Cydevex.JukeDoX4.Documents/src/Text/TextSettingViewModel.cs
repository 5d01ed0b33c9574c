/*
 * Exposes reset and save commands that forward to the shared TextDocumentLoaderSettingOwner, so a
 * bound view can revert or persist the text-loading settings. The constructor creates both
 * commands and adds them to _d, so disposing the view model also disposes both commands.
 */
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Documents.Text;

[Disposable]
[Logging("StaticLogger")]
public sealed partial class TextSettingViewModel : IHeaderItemAware, IDisposable
{
    public string Header { get; } = "テキスト読み込み設定";
    public TextSettingViewModel(TextDocumentLoaderSettingOwner settingManager)
    {
        TextDocumentLoaderSetting = settingManager;

        Reset = new Reactive.Bindings.ReactiveCommand()
            .WithSubscribe(OnReset)
            .AddTo(_d);

        Save = new Reactive.Bindings.ReactiveCommand()
            .WithSubscribe(OnSave)
            .AddTo(_d);
    }
    public TextDocumentLoaderSettingOwner TextDocumentLoaderSetting { get; }
    public Reactive.Bindings.ReactiveCommand Reset { get; }
    public Reactive.Bindings.ReactiveCommand Save { get; }
    public void OnReset()
    {
        TextDocumentLoaderSetting.Reset();
    }
    private void OnSave()
    {
        TextDocumentLoaderSetting.Save();
    }
    #region
    [IgnoreDataMember]
    private bool disposedValue;

    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Guarded by disposedValue so repeated Dispose calls do nothing; _d is released only on the
    /// explicit path where disposing is true, not from the finalizer.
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


    /// <summary>
    /// The finalizer passes false, so only the flag is set and _d is left untouched.
    /// </summary>
    ~TextSettingViewModel()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: false);
    }
    #endregion

}
