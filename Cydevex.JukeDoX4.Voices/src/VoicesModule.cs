/*
 * Wires the speech synthesis module into a Prism container and prepares it at startup.
 * RegisterTypes adds the reading pipeline, the voice registry, the user dictionary stores, the
 * file readers, the dialogs and the views. OnInitialized then adds two settings screens that point
 * to those views by name. InitializeBeforeShowMainWindow resolves the registered voice and
 * dictionary services to fill default per-language voices and to initialize the dictionary store.
 * Those startup steps rely on the registrations made in RegisterTypes.
 */
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Voices.Dictionary.Import;
using Cydevex.JukeDoX4.Voices.Dictionary.Mute;
using Cydevex.JukeDoX4.Voices.Dictionary.Sapi;
using Cydevex.JukeDoX4.Voices.Information;
using Cydevex.JukeDoX4.Voices.Setting;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Synthesize;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using Prism.Ioc;
using Prism.Modularity;

namespace Cydevex.JukeDoX4.Voices;

public sealed class VoicesModule : IModule, IStaticModule, IInitializer
{
  public ModuleDescription ModuleDescription { get; } =
    ModuleDescription.Create<VoicesModule>("音声合成プラグイン");

  /// <summary>
  /// Runs before the main window shows, so voices and dictionary are ready first.
  /// </summary>
  public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
  {
    // Resolved first because Clear below rebuilds the defaults from it. As a singleton, it is the
    // same registry instance every other resolver gets.
    var voiceRegistry = containerProvider.Resolve<CompositeVoiceRegistry>();
    // LanguageVoice loads the saved per-language choices into the provider and saves later changes.
    _ = containerProvider.Resolve<LanguageVoice>();
    // Resolved after LanguageVoice, so the count checked below already includes any stored
    // per-language choices.
    var settings = containerProvider.Resolve<LanguageVoiceProvider>();
    // Defaults are rebuilt from the registered voices only when no per-language choice is stored,
    // so saved choices survive restarts.
    if (settings.LanguageVoices.Count <= 0)
      settings.Clear(voiceRegistry);

    using IDataStoreContext store = containerProvider.Resolve<IVoiceDictionaryDataStoreProvider>().Open(true);
    // The context is opened only for this call. The using declaration disposes it when the method
    // returns, after Initialize has run on its current store.
    store.Current.Initialize();
  }

  /// <summary>
  /// Nothing needs to run once the window is shown, because all startup work happens in the method
  /// above.
  /// </summary>
  public void InitializeAfterShowMainWindow(IContainerProvider containerProvider) { }

  /// <summary>
  /// The reading pipeline, the voice registry and the user dictionaries that every engine module
  /// shares, the voice tags, and this module's dictionaries, screens and dictionary service.
  /// </summary>
  public void RegisterTypes(IContainerRegistry containerRegistry)
  {
    containerRegistry.RegisterJsonOption<VoiceOption, VoiceOptionOwner>();
    containerRegistry.RegisterJsonOption<VoiceDictionarySqLiteOption, VoiceDictionarySqLiteOptionOwner>();
    // These are singletons, so the startup check sees the same LanguageVoiceProvider that
    // LanguageVoice filled from the stored choices.
    containerRegistry.RegisterSingleton<CompositeVoiceRegistry>();
    containerRegistry.RegisterSingleton<LanguageVoiceProvider>();
    containerRegistry.RegisterSingleton<ITokenHandlerRegistry, TokenHandlerRegistry>();
    containerRegistry.RegisterSingleton<ReadingBuilder>();
    containerRegistry.RegisterSingleton<SimpleSynthesizer>();
    containerRegistry.RegisterSingleton<VoiceTestPlay>();
    // Each tag type is registered with ITag as its service type, alongside the other tags.
    containerRegistry.RegisterSingletonEx<TagSvChange, ITag>();
    containerRegistry.RegisterSingletonEx<TagSVS, ITag>();
    containerRegistry.RegisterSingletonEx<TagSVV, ITag>();

    // ユーザー辞書
    containerRegistry.RegisterSingleton<IVoiceDapperConfigurator, SqliteDapperConfigurator>();
    containerRegistry.RegisterSingletonEx<VoiceDapperDataStoreProvider, IVoiceDictionaryDataStoreProvider>();
    // Mute and Sapi each get a Dapper table configurator here and a store provider that also acts
    // as a data-store event handler. Each also gets a dialog descriptor further down, so another
    // dictionary kind would follow the same pattern.
    containerRegistry.RegisterSingletonEx<MuteDapperTableConfigurator, IVoiceDapperModelBuilder>();
    containerRegistry.RegisterSingletonEx<SapiDapperTableConfigurator, IVoiceDapperModelBuilder>();
    containerRegistry.RegisterSingletonEx<MuteDataStoreProvider, MuteDataStoreProvider, IVoiceDataStoreEventHandler>();
    containerRegistry.RegisterSingletonEx<SapiDataStoreProvider, SapiDataStoreProvider, IVoiceDataStoreEventHandler>();
    // The composite reader tries these in order: the stricter formats first, since a comma or
    // space separated reader also accepts JSON and XML lines.
    containerRegistry.RegisterSingletonEx<JsonDictionaryFile, JsonDictionaryFile, IDictionaryFileReader>();
    containerRegistry.RegisterSingletonEx<MuteDictionaryFile, IDictionaryFileReader>();
    containerRegistry.RegisterSingletonEx<JukeDoXDictionaryFile, IDictionaryFileReader>();
    containerRegistry.RegisterSingletonEx<OldJukeDoXDictionaryFile, IDictionaryFileReader>();
    // Reads dictionary files through the IDictionaryFileReader registrations above, in the order
    // the comment above them explains.
    containerRegistry.RegisterSingleton<CompositeDictionaryFileReader>();
    containerRegistry.RegisterSingleton<IDictionaryImportDialogService, DictionaryImportDialogService>();
    containerRegistry.RegisterSingletonEx<MuteDictionaryDialogDescriptor, MuteDictionaryDialogDescriptor, IDictionaryDescriptor>();
    containerRegistry.RegisterSingletonEx<SapiDictionaryDialogDescriptor, SapiDictionaryDialogDescriptor, IDictionaryDescriptor>();
    containerRegistry.RegisterSingleton<IDictionaryService, DictionaryService>();

    // 画面
    containerRegistry.RegisterSingleton<LanguageVoice>();
    // Each view is registered as object under its own type name, which is the Prism pattern for
    // resolving views by name. OnInitialized refers to VoiceSetting and VoiceListControl through
    // nameof, so those names must stay in step with these registrations.
    containerRegistry.Register(typeof(object), typeof(MuteDictionaryControl), nameof(MuteDictionaryControl));
    containerRegistry.Register(typeof(object), typeof(SapiDictionaryControl), nameof(SapiDictionaryControl));
    containerRegistry.Register(typeof(object), typeof(VoiceSetting), nameof(VoiceSetting));
    containerRegistry.Register(typeof(object), typeof(VoiceListControl), nameof(VoiceListControl));
  }

  /// <summary>
  /// Prism calls this after RegisterTypes. Both screens go into the Voice group: the first names
  /// the VoiceSetting view and the second names VoiceListControl. Each uses AlwaysTrueAvailability.
  /// </summary>
  public void OnInitialized(IContainerProvider containerProvider)
  {
    // 設定画面
    containerProvider.Resolve<ISettingViewRegistrator>()
      .Register(cp => new SettingViewDescriptor("音声設定", SettingViewGroup.Voice, 1000, nameof(VoiceSetting), true, AlwaysTrueAvailability.Instance));
    // The factory ignores its container argument, so each descriptor is always built from the
    // fixed values given here.
    containerProvider.Resolve<ISettingViewRegistrator>()
      .Register(cp => new SettingViewDescriptor("音声一覧", SettingViewGroup.Voice, 1001, nameof(VoiceListControl), false, AlwaysTrueAvailability.Instance));
  }
}
