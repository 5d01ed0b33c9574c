/*
 * Backs the EPUB2 load-settings panel by holding the Epub2LoadSettingOwner passed to the
 * constructor and exposing it for binding, along with a header text and two commands. Executing
 * Reset or Save only forwards to the owner's Reset or Save, so all setting state is kept in the
 * owner. Both commands are created in the constructor and registered with _d for disposal.
 */
using System.Reactive.Disposables;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
namespace Cydevex.JukeDoX4.Documents.EPUB2;

/// <summary>
/// EPUB2の読み込み設定を行うViewModelクラス
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class Epub2SettingViewModel : IHeaderItemAware
{
    /// <summary>
    /// ヘッダー
    /// </summary>
    public string Header { get; } = "Epub2読み込み設定";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="settingManager">読み込み設定</param>
    public Epub2SettingViewModel(Epub2LoadSettingOwner settingManager)
    {
        // No null check is made here, so a null owner fails only when a command first runs.
        Epub2LoadSetting = settingManager;
        // WithSubscribe runs OnReset on every execution and returns the same command; AddTo puts
        // it in _d, so disposing _d ends the subscription.
        Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
    }

    /// <summary>
    /// 読み込み設定
    /// </summary>
    public Epub2LoadSettingOwner Epub2LoadSetting { get; }

    /// <summary>
    /// リセット処理コマンド
    /// </summary>
    public ReactiveCommand Reset { get; }

    /// <summary>
    /// 保存処理コマンド
    /// </summary>
    public ReactiveCommand Save { get; }

    /// <summary>
    /// リセット処理
    /// </summary>
    public void OnReset()
    {
        Epub2LoadSetting.Reset();
    }

    /// <summary>
    /// 保存処理
    /// </summary>
    void OnSave()
    {
        Epub2LoadSetting.Save();
    }
}
