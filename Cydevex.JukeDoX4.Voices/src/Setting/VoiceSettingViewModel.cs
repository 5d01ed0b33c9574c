/*
 * Backs the voice settings screen by exposing the option owner, dictionary service, language
 * voice, voice registry and test-play helper given to the constructor, along with commands bound
 * to them. Dictionary menu items are rebuilt from the dictionary service's descriptor list on each
 * emission, skipping SAPI dictionary candidates, and each item opens its dictionary through that
 * same service. The test-play and cancel commands take their enabled state from the helper's
 * CanTestPlay and CanCancel streams. Save and Reset forward to the option owner, and Reset also
 * clears the language voice provider against the registry. Subscriptions and the Save and Reset
 * commands are gathered in _d for disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Synthesize;

namespace Cydevex.JukeDoX4.Voices.Setting;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class VoiceSettingViewModel : BindableBase, IDisposable
{
    /// <summary>
    ///     静的ロガー。
    /// </summary>
    [IgnoreDataMember] private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(VoiceSettingViewModel));

    public VoiceSettingViewModel(VoiceOptionOwner setting, IDictionaryService dictionaryService, LanguageVoice languageVoice, CompositeVoiceRegistry voiceRegistry, VoiceTestPlay testPlay)
    {
        Setting = setting;
        DictionaryService = dictionaryService;
        LanguageVoice = languageVoice;
        VoiceRegistry = voiceRegistry;
        VoiceTestPlay = testPlay;

        LanguageVoices = LanguageVoice.Items.MakeSafeBindable();

        // The list built from the descriptors' current Value is the starting value, so
        // DictionaryItems holds a list from construction on; later emissions replace it.
        DictionaryItems = dictionaryService.DictionaryDescriptors.Select(CreateItems)
                                           .ToReadOnlyReactivePropertySlim(CreateItems(dictionaryService.DictionaryDescriptors.Value))
                                           .AddTo(_d);

        // This is subscribed only for its effect on each replaced list, which is built as a
        // disposable list. The subscription lives until _d is disposed.
        DictionaryItems.DisposePreviousValue()
                       .Subscribe()
                       .AddTo(_d);

        TestPlay = testPlay.CanTestPlay.ToReactiveCommand()
                           .WithSubscribe(testPlay.TestPlay);

        CancelTestPlay = testPlay.CanCancel.ToReactiveCommand()
                                 .WithSubscribe(testPlay.Cancel);

        // Both the handler subscription and the command go into _d, so disposing the view model
        // stops Save. Reset below follows the same pattern.
        Save = new ReactiveCommand()
              .WithSubscribe(OnSave, x => x.AddTo(_d))
              .AddTo(_d);

        Reset = new ReactiveCommand()
               .WithSubscribe(OnReset, x => x.AddTo(_d))
               .AddTo(_d);
        // Only local functions follow, and they capture the constructor's parameters and the view
        // model's properties.
        return;


        void OnReset()
        {
            // Restores the option owner first, then clears LanguageVoice's provider, passing the
            // registry.
            Setting.Reset();
            LanguageVoice.LanguageVoiceProvider.Clear(VoiceRegistry);
        }

        void OnSave()
        {
            Setting.Save();
        }

        IReadOnlyList<MenuItemSource> CreateItems(IDictionaryDescriptor[] dictionaryDescriptors)
        {
            // Drops SapiDictionaryCandidate descriptors and keeps the original order: three
            // descriptors with one candidate give two menu items.
            return dictionaryDescriptors.Where(dictionaryDescriptor => dictionaryDescriptor.DictionaryType != DictionaryType.SapiDictionaryCandidate)
                                        .Select(CreateMenuItemSource)
                                        .ToDisposableReadOnlyList();
        }

        MenuItemSource CreateMenuItemSource(IDictionaryDescriptor dictionaryDescriptor)
        {
            // Each item shows the descriptor's name and description. Running its command calls
            // ShowDictionary for that descriptor with the other two arguments null.
            return new MenuItemSource(dictionaryDescriptor.Name, dictionaryDescriptor.Description, AlwaysTrueReactiveProperty.Instance, Command);

            void Command()
            {
                dictionaryService.ShowDictionary(null, null, dictionaryDescriptor);
            }
        }
    }

    public VoiceOptionOwner Setting { get; }

    public IDictionaryService DictionaryService { get; }

    public LanguageVoice LanguageVoice { get; }

    public CompositeVoiceRegistry VoiceRegistry { get; }

    public VoiceTestPlay VoiceTestPlay { get; }

    public IReadonlyObservableList<LanguageVoiceItem> LanguageVoices { get; }


    public ReadOnlyReactivePropertySlim<IReadOnlyList<MenuItemSource>> DictionaryItems { get; }

    public ReactiveCommand TestPlay { get; }

    public ReactiveCommand CancelTestPlay { get; }

    public ReactiveCommand Save { get; }

    public ReactiveCommand Reset { get; }
}
