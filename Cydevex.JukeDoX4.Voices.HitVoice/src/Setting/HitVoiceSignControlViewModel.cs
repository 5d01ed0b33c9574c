/*
 * Backs the HitVoice page for reading-sign settings. It takes only the settings owner and no V3 or
 * V4 engine configuration. The constructor builds a ReadSignEditor over the settings, exposes the
 * voice list, and creates commands for group selection, the dictionary windows, test play, reset
 * and save. Every command is added to _d so that disposing it releases them together.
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

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed partial class HitVoiceSignControlViewModel : BindableBase, IHeaderItemAware
{
    /// <summary>
    /// Kept so SampleText can forward to the test-play object's property.
    /// </summary>
    private readonly HitVoiceTestPlay _testPlay;

    public HitVoiceSignControlViewModel(HitVoiceSettingOwner settingManager,
        IHitVoiceSynthesizeEngine synthesizeEngine,
        HitVoiceVoiceProvider? voiceProvider,
        HitVoiceTestPlay testPlay,
        IDictionaryService dictionaryService)
    {
        Header = "法人向け高品質日本語設定";

        _logger = LogManager.CreateLogger<HitVoiceSignControlViewModel>();

        _d = new CompositeDisposable();

        Settings = settingManager;
        // Gates only the four dictionary commands on this page. The group commands are not tied to
        // it.
        Available = synthesizeEngine.Available;

        _testPlay = testPlay;

        // Edits the same Settings instance that OnReset and OnSave act on.
        ReadSignEditor = new ReadSignEditor(Settings);
        // 選択できる音声一覧
        Voices = voiceProvider!.HitVoiceInfos;

        // ReSharper disable once UnusedVariable
        SelectGroup = new ReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnSelectGroup)
            .AddTo(_d);
        // ReSharper disable once UnusedVariable
        UnselectGroup = new ReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnUnselectGroup)
            .AddTo(_d);
        // 辞書を表示するコマンド
        // ReSharper disable once UnusedVariable
        ShowDictionary = Available
            .ToReactiveCommand(true)
            .WithSubscribe(() => { dictionaryService.ShowDictionary(DictionaryType.HitVoiceUserDictionary); })
            .AddTo(_d);
        // Like the other dictionary commands, it starts executable because of
        // ToReactiveCommand(true). It then follows Available.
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
    public ReadSignEditor ReadSignEditor { get; }
    public IReadOnlyReactiveProperty<IReadOnlyList<HitVoiceInfo>> Voices { get; }
    public IReadOnlyReactiveProperty<bool> Available { get; }
    /// <summary>
    /// Created with new ReactiveCommand&lt;string&gt;(), so it stays executable even while the
    /// engine is unavailable. The same holds for UnselectGroup.
    /// </summary>
    public ReactiveCommand<string> SelectGroup { get; }

    public ReactiveCommand<string> UnselectGroup { get; }

    public ReactiveCommand ShowDictionary { get; }
    public ReactiveCommand ShowSymbolDictionary { get; }
    public ReactiveCommand ShowMuteDictionary { get; }
    public ReactiveCommand ShowSapiDictionary { get; }
    /// <summary>
    /// Reads and writes go directly to _testPlay.SampleText.
    /// </summary>
    public ReactivePropertySlim<string> SampleText => _testPlay.SampleText;

    /// <summary>
    /// Enabled by testPlay.CanTestPlay. CancelTestPlay follows testPlay.CanCancel instead.
    /// </summary>
    public ReactiveCommand TestPlay { get; }
    public ReactiveCommand CancelTestPlay { get; }

    public ReactiveCommand Reset { get; }
    public ReactiveCommand Save { get; }
    public string Header { get; }

    /// <summary>
    /// Reverts only the general settings, since this page holds no engine configuration.
    /// </summary>
    private void OnReset()
    {
        Settings.Reset();
    }

    /// <summary>
    /// Persists only the general settings through the shared owner.
    /// </summary>
    private void OnSave()
    {
        Settings.Save();
    }
}
