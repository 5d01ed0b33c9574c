/*
 * View model for the HitVoice settings panel. It wraps a shared HitVoiceSettingOwner, and a
 * ReadSignEditor built on that same owner, so group selection, Reset and Save all act on one
 * settings object. The engine's Available flag gates the group and dictionary commands. The
 * test-play helper's own flags gate TestPlay and CancelTestPlay. Every command is added to _d, so
 * disposing that collection disposes them all.
 */
using System;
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
using Cydevex.Voices.Setting;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

/// <summary>
/// HitVoiceControlのViewModelクラス
/// </summary>
[Disposable]
[Logging]
public sealed partial class HitVoiceControlViewModel : BindableBase, IHeaderItemAware
{
    /// <summary>
    /// Kept only for OnUpdateKindList; the constructor reads Available from the parameter directly.
    /// </summary>
    private readonly IHitVoiceSynthesizeEngine _synthesizeEngine;
    private readonly HitVoiceTestPlay _testPlay;
    
    public HitVoiceControlViewModel(HitVoiceSettingOwner settingManager, IHitVoiceSynthesizeEngine synthesizeEngine, HitVoiceVoiceProvider voiceProvider, HitVoiceTestPlay testPlay, IDictionaryService dictionaryService, LanguageVoiceProvider languageVoiceProvider)
    {
        // Fixed text exposed through IHeaderItemAware's Header.
        Header = "法人向け高品質日本語設定";
        Settings = settingManager;
        Available = synthesizeEngine.Available;
        _synthesizeEngine = synthesizeEngine;
        _testPlay = testPlay;
        
        // Built on Settings rather than a copy, so selecting or unselecting groups changes the
        // same object that Reset and Save operate on.
        ReadSignEditor = new ReadSignEditor(Settings);
        Voices = voiceProvider.HitVoiceInfos;
        // ToReactiveCommand ties CanExecute to Available, so while the engine reports false these
        // commands are disabled and the bound buttons grey out.
        SelectGroup = Available.ToReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnSelectGroup)
            .AddTo(_d);
        UnselectGroup = Available.ToReactiveCommand<string>()
            .WithSubscribe(ReadSignEditor.OnUnselectGroup)
            .AddTo(_d);
        // Each dictionary command opens one DictionaryType through the injected service; only the
        // enum value differs between the four.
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
        
        // Not gated by Available, so it can run even when the engine is unavailable.
        UseVoice = new ReactiveCommand()
            .WithSubscribe(() =>
            {
                // GetVoice is looked up with the currently selected Settings.Kind; a null result
                // makes the command a no-op instead of passing null on.
                if (voiceProvider.GetVoice(Settings.Kind) is { } v)
                {
                    languageVoiceProvider.UseVoice(v);
                }
            })
            .AddTo(_d);

        // Enabled by the test player's own CanTestPlay and CanCancel flags rather than Available,
        // so playback and cancel follow the player's state.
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
    /// Returns the test player's own property instance, so text bound in the view is the same value
    /// the test player holds.
    /// </summary>
    public ReactivePropertySlim<string> SampleText => _testPlay.SampleText;

    public ReactiveCommand UseVoice { get; }
        
    public ReactiveCommand TestPlay { get; }
    
    public ReactiveCommand CancelTestPlay { get; }

    public ReactiveCommand Reset { get; }

    public ReactiveCommand Save { get; }

    public string Header { get; }
    
    /// <summary>
    /// Awaits the engine's voice-info refresh with CancellationToken.None, so it cannot be
    /// cancelled from here.
    /// </summary>
    async void OnUpdateKindList()
    {
        await _synthesizeEngine.UpdateVoiceInfos(CancellationToken.None);
    }

    void OnReset()
    {
        Settings.Reset();
    }

    void OnSave()
    {
        Settings.Save();
    }
}
