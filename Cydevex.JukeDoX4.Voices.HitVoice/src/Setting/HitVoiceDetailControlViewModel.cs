/*
 * View model for the HitVoice detail settings panel. It shares one HitVoiceSettingOwner with a
 * ReadSignEditor, so group edits, Reset and Save all touch the same settings. The synthesize
 * engine is used only for its Available flag, which enables or disables the group and dictionary
 * commands. Test-play commands follow the test player's CanTestPlay and CanCancel. Unlike
 * HitVoiceControlViewModel, it offers no UseVoice command. Each command is added to _d and is
 * disposed together with it.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Setting;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

/// <summary>
/// HitVoiceDetailControlのViewModelクラス
/// </summary>
[Disposable]
[Logging]
public sealed partial class HitVoiceDetailControlViewModel : BindableBase, IHeaderItemAware
{
    private readonly HitVoiceTestPlay _testPlay;
    
    public HitVoiceDetailControlViewModel(HitVoiceSettingOwner settingManager, IHitVoiceSynthesizeEngine synthesizeEngine, HitVoiceVoiceProvider voiceProvider, HitVoiceTestPlay testPlay, IDictionaryService dictionaryService)
    {
        Header = "法人向け高品質日本語設定";
        Settings = settingManager;
        Available = synthesizeEngine.Available;
        // Stored because SampleText forwards to it after construction.
        _testPlay = testPlay;
        
        // Wraps the same Settings instance, so its group changes are what Save persists and Reset
        // reverts.
        ReadSignEditor = new ReadSignEditor(Settings);
        Voices = voiceProvider.HitVoiceInfos;
        // CanExecute follows Available; with the engine unavailable, group selection and the
        // dictionaries cannot be used.
        SelectGroup = Available.ToReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnSelectGroup)
            .AddTo(_d);
        UnselectGroup = Available.ToReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnUnselectGroup)
            .AddTo(_d);
        ShowDictionary = Available.ToReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.HitVoiceDict))
            .AddTo(_d);
        ShowSymbolDictionary = Available.ToReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.HitVoiceSymDict))
            .AddTo(_d);
        ShowMuteDictionary = Available.ToReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.MuteDict))
            .AddTo(_d);
        ShowSapiDictionary = Available.ToReactiveCommand()
            .WithSubscribe(() => dictionaryService.ShowDictionary(DictionaryType.SapiDict))
            .AddTo(_d);

        // Gated by the test player's state instead of Available.
        TestPlay = _testPlay.CanTestPlay.ToReactiveCommand()
            .WithSubscribe(_testPlay.TestPlay)
            .AddTo(_d);
        CancelTestPlay = _testPlay.CanCancel.ToReactiveCommand()
            .WithSubscribe(_testPlay.Cancel)
            .AddTo(_d);

        Reset = new ReactiveCommand()
            .WithSubscribe(OnReset)
            .AddTo(_d);

        Save = new ReactiveCommand()
            .WithSubscribe(OnSave)
            .AddTo(_d);
    }

    public HitVoiceSettingOwner Settings { get; }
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
    /// The same property instance as the test player's, so edits in the view reach it directly.
    /// </summary>
    public ReactivePropertySlim<string> SampleText => _testPlay.SampleText;
        
    public ReactiveCommand TestPlay { get; }
    
    public ReactiveCommand CancelTestPlay { get; }

    public ReactiveCommand Reset { get; }

    public ReactiveCommand Save { get; }

    public string Header { get; }
    
    void OnReset()
    {
        Settings.Reset();
    }

    void OnSave()
    {
        Settings.Save();
    }
}
