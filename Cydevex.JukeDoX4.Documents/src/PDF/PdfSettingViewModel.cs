/*
 * A view model that exposes a settings owner along with Reset and Save reactive commands, which
 * call the owner's Reset and Save methods. Both command subscriptions are registered with _d, so
 * disposing the view model releases them.
 */
using System.Reactive.Disposables;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Cydevex.JukeDoX4.Documents.PDF;

[Disposable]
[Logging]
public sealed partial class PdfSettingViewModel : IHeaderItemAware
{
    public PdfSettingViewModel(PdfLoadSettingOwner settingManager)
    {
        PdfLoadSetting = settingManager;
        Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
    }

    public string Header => "PDF読み込み設定";

    public PdfLoadSettingOwner PdfLoadSetting { get; }

    public ReactiveCommand Reset { get; }

    public ReactiveCommand Save { get; }

    /// <summary>
    /// This method is public, so code can reset the settings directly without executing the Reset
    /// command.
    /// </summary>
    public void OnReset()
    {
        PdfLoadSetting.Reset();
    }

    void OnSave()
    {
        PdfLoadSetting.Save();
    }
}
