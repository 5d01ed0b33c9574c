/*
 * Backs the HitVoice settings page that covers general settings together with the V3 and V4 engine
 * configuration. The constructor wires each injected service into a bound property or a command,
 * and every command is added to _d, so disposing it tears them all down. The group and dictionary
 * commands are gated by the engine's Available flag, and test play follows HitVoiceTestPlay's own
 * flags. Reset and Save fan out to the shared settings owner and both engine config owners.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class HitVoiceFileControlViewModel : BindableBase, IHeaderItemAware
{
    /// <summary>
    /// Kept so SampleText can forward to the test-play object's property rather than copying it.
    /// </summary>
    private readonly HitVoiceTestPlay _testPlay;

    public HitVoiceFileControlViewModel(
        HitVoiceSettingOwner settingManager,
        HitVoiceV3EngineConfigOwner v3EngineConfig,
        IHitVoiceV3FunctionLock v3FunctionLock,
        HitVoiceV4EngineConfigOwner v4EngineConfig,
        IHitVoiceV4FunctionLock v4FunctionLock,
        IHitVoiceSynthesizeEngine synthesizeEngine,
        HitVoiceVoiceProvider? voiceProvider,
        HitVoiceTestPlay testPlay,
        IDictionaryService dictionaryService)
    {
        Header = "法人向け高品質日本語設定";

        _logger = LogManager.CreateLogger<HitVoiceFileControlViewModel>();

        _d = new CompositeDisposable();

        Settings = settingManager;
        V3EngineConfig = v3EngineConfig;
        V4EngineConfig = v4EngineConfig;
        // Both engine view models get the same synthesizeEngine instance, alongside their own
        // config owner and function lock.
        V4FileViewModel = new HitVoiceV4FileViewModel(v4EngineConfig, v4FunctionLock, synthesizeEngine);
        V3FileViewModel = new HitVoiceV3FileViewModel(v3EngineConfig, v3FunctionLock, synthesizeEngine);
        // Gates SelectGroup, UnselectGroup and the four dictionary commands.
        // ToReactiveCommand(true) makes each command start executable until Available reports
        // otherwise.
        Available = synthesizeEngine.Available;

        _testPlay = testPlay;

        // Built over the same Settings that Reset and Save act on. Group selections made through
        // it therefore reach those owners.
        ReadSignEditor = new ReadSignEditor(Settings);
        // 選択できる音声一覧
        Voices = voiceProvider!.HitVoiceInfos;

        // ReSharper disable once UnusedVariable
        SelectGroup = Available.ToReactiveCommand<string>(true)
            .WithSubscribe(ReadSignEditor.OnSelectGroup)
            .AddTo(_d);
        // ReSharper disable once UnusedVariable
        UnselectGroup = Available.ToReactiveCommand<string>(true)
            .WithSubscribe(ReadSignEditor.OnUnselectGroup)
            .AddTo(_d);
        // 辞書を表示するコマンド
        // ReSharper disable once UnusedVariable
        ShowDictionary = Available.ToReactiveCommand(true)
            .WithSubscribe(() => { dictionaryService.ShowDictionary(DictionaryType.HitVoiceUserDictionary); })
            .AddTo(_d);
        // Each dictionary command differs only in the DictionaryType passed to ShowDictionary.
        ShowSymbolDictionary = Available
            .ToReactiveCommand(true)
            .WithSubscribe(() => { dictionaryService.ShowDictionary(DictionaryType.HitVoiceSymbolDictionary); })
            .AddTo(_d);
        ShowMuteDictionary = Available.ToReactiveCommand(true)
            .WithSubscribe(() => { dictionaryService.ShowDictionary(DictionaryType.MuteDictionary); })
            .AddTo(_d);
        ShowSapiDictionary = Available.ToReactiveCommand(true)
            .WithSubscribe(() => { dictionaryService.ShowDictionary(DictionaryType.SapiDictionary); })
            .AddTo(_d);

        // 試聴操作
        // ReSharper disable once UnusedVariable
        TestPlay = testPlay.CanTestPlay.ToReactiveCommand(true)
            .WithSubscribe(testPlay.TestPlay)
            .AddTo(_d);
        // ReSharper disable once UnusedVariable
        CancelTestPlay = testPlay.CanCancel.ToReactiveCommand(true)
            .WithSubscribe(testPlay.Cancel)
            .AddTo(_d);

        // ReSharper disable once UnusedVariable
        Reset = new ReactiveCommand()
            .WithSubscribe(OnReset)
            .AddTo(_d);
        // ReSharper disable once UnusedVariable
        Save = new ReactiveCommand()
            .WithSubscribe(OnSave)
            .AddTo(_d);
    }

    public HitVoiceSettingOwner Settings { get; }
    public HitVoiceV3EngineConfigOwner V3EngineConfig { get; }
    public HitVoiceV4EngineConfigOwner V4EngineConfig { get; }
    public HitVoiceV4FileViewModel V4FileViewModel { get; }
    public HitVoiceV3FileViewModel V3FileViewModel { get; }
    public ReadSignEditor ReadSignEditor { get; }
    public IReadOnlyReactiveProperty<IReadOnlyList<HitVoiceInfo>> Voices { get; }
    public IReadOnlyReactiveProperty<bool> Available { get; }
    public ReactiveCommand<string> SelectGroup { get; }
    public ReactiveCommand<string> UnselectGroup { get; }
    public ReactiveCommand ShowDictionary { get; }
    public ReactiveCommand ShowSymbolDictionary { get; }
    public ReactiveCommand ShowMuteDictionary { get; }
    public ReactiveCommand ShowSapiDictionary { get; }
    /// <summary>
    /// Has no storage of its own: reads and writes go straight to _testPlay.SampleText.
    /// </summary>
    public ReactivePropertySlim<string> SampleText => _testPlay.SampleText;
    public ReactiveCommand TestPlay { get; }
    public ReactiveCommand CancelTestPlay { get; }
    public ReactiveCommand Reset { get; }
    public ReactiveCommand Save { get; }
    public string Header { get; }

    /// <summary>
    /// Reverts the general settings first, then V3, then V4. An exception in an earlier call skips
    /// the later ones.
    /// </summary>
    private void OnReset()
    {
        Settings.Reset();
        V3EngineConfig.Reset();
        V4EngineConfig.Reset();
    }

    /// <summary>
    /// Persists in the same order as OnReset. If Settings.Save throws, the V3 and V4 configs are
    /// not saved.
    /// </summary>
    private void OnSave()
    {
        Settings.Save();
        V3EngineConfig.Save();
        V4EngineConfig.Save();
    }
}
