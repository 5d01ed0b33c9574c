/*
 * Registers the FS voice engine with the Prism container and adds its settings page; Prism calls
 * RegisterTypes first, then OnInitialized, and the application later calls the two window hooks.
 * RegisterTypes wires the engine, its JSON options, its voice provider, nine speech tags, the
 * user-dictionary pieces and two named views. FsVoiceUseMode is the state shared across these: it
 * is registered both under its own type and as IFsVoiceUseMode, and the settings page resolves it
 * by its concrete type to decide when the page can be used.
 */
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Voices.FS.Dictionary;
using Cydevex.JukeDoX4.Voices.FS.Setting;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Synthesize;
using Cydevex.Voices.FS.Tag;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Voices.FS;

/// <summary>
/// 個人向け高品質日本語音声モジュール
/// </summary>
public sealed class FsVoiceModule : IModule, IStaticModule, IInitializer
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<FsVoiceModule>("個人向け高品質日本語音声プラグイン");

    /// <summary>
    /// The engine is loaded before the main window shows, so its voices are listed from the start.
    /// </summary>
    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
        // The result is discarded because only resolving matters: the container builds the
        // synthesis system and its dependencies before the window appears instead of on first use.
        _ = containerProvider.Resolve<FsVoiceSynthesizeSystem>();
    }

    /// <summary>
    /// Nothing in this module needs to run after the main window is shown.
    /// </summary>
    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    /// <summary>
    /// The engine, its voices, tags, token handler and user dictionary; the use mode follows the
    /// product grade.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The concrete registration is needed as well as the interface, because OnInitialized
        // resolves FsVoiceUseMode by its own type.
        containerRegistry.RegisterSingletonEx<FsVoiceUseMode, FsVoiceUseMode, IFsVoiceUseMode>();
        // Each RegisterJsonOption call pairs an option record with the owner type that holds it.
        containerRegistry.RegisterJsonOption<FsVoiceEngineOption, FsVoiceEngineOptionOwner>();
        containerRegistry.RegisterJsonOption<FsSetting, FsSettingOwner>();
        // Exposed as IVoiceProvider, the same service type the HitVoice module registers its
        // provider under.
        containerRegistry.RegisterSingletonEx<FsVoiceProvider, FsVoiceProvider, IVoiceProvider>();
        containerRegistry.RegisterSingleton<FsVoiceSynthesizeSystem>();
        containerRegistry.RegisterSingleton<FsVoiceSynthesizer>();
        containerRegistry.RegisterSingletonEx<FsTokenHandler, ITokenHandler>();
        containerRegistry.RegisterSingleton<FsVoiceTestPlay>();
        // Each tag class is registered against ITag, nine in all for this engine.
        containerRegistry.RegisterSingletonEx<KindTag, ITag>();
        containerRegistry.RegisterSingletonEx<SpeedTag, ITag>();
        containerRegistry.RegisterSingletonEx<SpeedRateTag, ITag>();
        containerRegistry.RegisterSingletonEx<PitchTag, ITag>();
        containerRegistry.RegisterSingletonEx<MalePitchTag, ITag>();
        containerRegistry.RegisterSingletonEx<FemalePitchTag, ITag>();
        containerRegistry.RegisterSingletonEx<VolumeTag, ITag>();
        containerRegistry.RegisterSingletonEx<ToneTag, ITag>();
        containerRegistry.RegisterSingletonEx<IntonationTag, ITag>();

        // ユーザー辞書
        containerRegistry.RegisterSingletonEx<FineSpeechDapperTableConfigurator, IVoiceDapperModelBuilder>();
        // The data store provider is registered under its own type and as
        // IVoiceDataStoreEventHandler.
        containerRegistry.RegisterSingletonEx<FineSpeechDataStoreProvider, FineSpeechDataStoreProvider, IVoiceDataStoreEventHandler>();
        containerRegistry.RegisterSingletonEx<FineSpeechDictionaryDialogDescriptor, IDictionaryDescriptor>();

        // 画面
        containerRegistry.Register(typeof(object), typeof(FsVoiceFileControl), nameof(FsVoiceFileControl));
        // Views are registered as object under their class name, which is how DictionaryService
        // resolves a view from a descriptor's NavigateName and how the settings descriptor below
        // names FsVoiceFileControl.
        containerRegistry.Register(typeof(object), typeof(FsVoiceDictionaryControl), nameof(FsVoiceDictionaryControl));
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        // The descriptor is built in a factory that receives the container, using order value
        // 1120, below the 1130 range the HitVoice pages use, and FsVoiceUseMode as the object that
        // controls whether the page is available.
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor("個人向け高品質日本語音声設定", SettingViewGroup.Voice, 1120, nameof(FsVoiceFileControl), true,
                cp.Resolve<FsVoiceUseMode>()));
    }
}
