/*
 * Registers the HitVoice engine with the Prism container and adds a settings page that has four
 * child pages. RegisterTypes wires V3 and V4 function locks, an availability object, three JSON
 * option owners, the voice provider, a P/Invoke synthesis engine, the synthesis system, token
 * handler and test play, two grade-following singletons, sixteen tags, the word and symbol
 * dictionaries, and six named views. HitVoiceAvailability is the shared state that gates the
 * parent page and all four child pages. Prism calls RegisterTypes before OnInitialized;
 * InitializeBeforeShowMainWindow later creates the two singletons that follow the grade.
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
using Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;
using Cydevex.JukeDoX4.Voices.HitVoice.Setting;
using Cydevex.JukeDoX4.Voices.HitVoice.Symbol;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Dapper;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.PInvoke;
using Cydevex.Voices.HitVoice.Playback;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Settings;
using Cydevex.Voices.HitVoice.Symbol;
using Cydevex.Voices.HitVoice.Tags;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
///     法人向け日本語音声モジュール
/// </summary>
public sealed class HitVoiceModule : IModule, IStaticModule, IInitializer
{
    /// <summary>
    /// Built from the module type together with a Japanese display name.
    /// </summary>
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<HitVoiceModule>("法人向け日本語音声プラグイン");

    /// <summary>
    ///     The grade and the language voices are followed from the start, so the voice is switched
    ///     when a licence changes the grade while the program runs.
    /// </summary>
    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
        // The results are discarded because only constructing these singletons matters. Both are
        // registered with RegisterSingleton, so later resolves return these same instances.
        _ = containerProvider.Resolve<AuthSettingFix>();
        _ = containerProvider.Resolve<SettingSync>();
    }

    /// <summary>
    /// Nothing in this module needs to run after the main window is shown.
    /// </summary>
    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    /// <summary>
    ///     The engine, its voices, tags, token handler and user dictionaries; the V3 and V4 use modes
    ///     follow the product grade.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Each lock is registered under its own type and under its interface.
        containerRegistry.RegisterSingletonEx<HitVoiceV3FunctionLock, HitVoiceV3FunctionLock, IHitVoiceV3FunctionLock>();
        containerRegistry.RegisterSingletonEx<HitVoiceV4FunctionLock, HitVoiceV4FunctionLock, IHitVoiceV4FunctionLock>();
        // The single instance that every settings descriptor in OnInitialized resolves to decide
        // whether its page is available.
        containerRegistry.RegisterSingleton<HitVoiceAvailability>();
        containerRegistry.RegisterJsonOption<HitVoiceV3EngineConfig, HitVoiceV3EngineConfigOwner>();
        containerRegistry.RegisterJsonOption<HitVoiceV4EngineConfig, HitVoiceV4EngineConfigOwner>();
        containerRegistry.RegisterJsonOption<HitVoiceSetting, HitVoiceSettingOwner>();
        containerRegistry.RegisterSingletonEx<HitVoiceVoiceProvider, HitVoiceVoiceProvider, IVoiceProvider>();
        // Registered as IHitVoiceSynthesizeEngine, the type HitVoiceTestPlay takes in its
        // constructor; that engine's Available property gates whether test play can run.
        containerRegistry.RegisterSingletonEx<PInvokeHitVoiceSynthesizeEngine, PInvokeHitVoiceSynthesizeEngine, IHitVoiceSynthesizeEngine>();
        containerRegistry.RegisterSingleton<HitVoiceSynthesizeSystem>();
        containerRegistry.RegisterSingleton<HitVoiceSynthesizer>();
        containerRegistry.RegisterSingletonEx<HitVoiceTokenHandler, ITokenHandler>();
        // Because it is a singleton, the sample text and busy state are shared by every view that
        // resolves it.
        containerRegistry.RegisterSingleton<HitVoiceTestPlay>();
        containerRegistry.RegisterSingleton<AuthSettingFix>();
        containerRegistry.RegisterSingleton<SettingSync>();
        // Sixteen tag classes are registered against ITag, from TagVK through TagSym.
        containerRegistry.RegisterSingletonEx<TagVK, ITag>();
        containerRegistry.RegisterSingletonEx<TagVS, ITag>();
        containerRegistry.RegisterSingletonEx<TagVV, ITag>();
        containerRegistry.RegisterSingletonEx<TagVA, ITag>();
        containerRegistry.RegisterSingletonEx<TagVB, ITag>();
        containerRegistry.RegisterSingletonEx<TagVE, ITag>();
        containerRegistry.RegisterSingletonEx<TagVF, ITag>();
        containerRegistry.RegisterSingletonEx<TagVI, ITag>();
        containerRegistry.RegisterSingletonEx<TagVL, ITag>();
        containerRegistry.RegisterSingletonEx<TagVN, ITag>();
        containerRegistry.RegisterSingletonEx<TagVP, ITag>();
        containerRegistry.RegisterSingletonEx<TagVT, ITag>();
        containerRegistry.RegisterSingletonEx<TagVU, ITag>();
        containerRegistry.RegisterSingletonEx<TagUp, ITag>();
        containerRegistry.RegisterSingletonEx<TagDown, ITag>();
        containerRegistry.RegisterSingletonEx<TagSym, ITag>();

        // ユーザー辞書
        containerRegistry.RegisterSingletonEx<HitDapperTableConfigurator, IVoiceDapperModelBuilder>();
        // This module registers two model builders, one for the word dictionary and one for the
        // symbol dictionary.
        containerRegistry.RegisterSingletonEx<HitVoiceSymbolDapperModelBuilder, IVoiceDapperModelBuilder>();
        // The data store provider is registered under its own type and under two interfaces.
        containerRegistry.RegisterSingletonEx<HitVoiceDataStoreProvider, HitVoiceDataStoreProvider, IHitVoiceDictionaryProvider, IVoiceDataStoreEventHandler>();
        containerRegistry.RegisterSingletonEx<HitVoiceDictionaryDialogDescriptor, IDictionaryDescriptor>();
        // There are two dictionary descriptors, one for words and one for symbols.
        containerRegistry.RegisterSingletonEx<HitVoiceSymbolDictionaryDialogDescriptor, IDictionaryDescriptor>();

        // 画面
        containerRegistry.Register(typeof(object), typeof(HitVoiceFileControl), nameof(HitVoiceFileControl));
        // Each view is registered as object under its class name, the key used by the descriptor
        // names below and by DictionaryService's view lookup.
        containerRegistry.Register(typeof(object), typeof(HitVoiceControl), nameof(HitVoiceControl));
        containerRegistry.Register(typeof(object), typeof(HitVoiceDetailControl), nameof(HitVoiceDetailControl));
        containerRegistry.Register(typeof(object), typeof(HitVoiceSignControl), nameof(HitVoiceSignControl));
        containerRegistry.Register(typeof(object), typeof(HitVoiceDictionaryControl), nameof(HitVoiceDictionaryControl));
        containerRegistry.Register(typeof(object), typeof(HitVoiceSymDictionaryControl), nameof(HitVoiceSymDictionaryControl));
    }

    /// <summary>
    ///     設定画面。V3 と V4 のどちらかが使えるときに利用できる
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // The parent descriptor has no view name and order 1130; its children are numbered 1131 to
        // 1134 and name four of the six registered views. The two dictionary views are not part of
        // this settings tree.
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor("法人向け高品質日本語設定", SettingViewGroup.Voice, 1130, null, false,
                cp.Resolve<HitVoiceAvailability>(),
                [
                    new SettingViewDescriptor("ファイル設定", SettingViewGroup.Voice, 1131, nameof(HitVoiceFileControl), true, cp.Resolve<HitVoiceAvailability>()),
                    new SettingViewDescriptor("音声設定", SettingViewGroup.Voice, 1132, nameof(HitVoiceControl), false, cp.Resolve<HitVoiceAvailability>()),
                    new SettingViewDescriptor("詳細設定", SettingViewGroup.Voice, 1133, nameof(HitVoiceDetailControl), false, cp.Resolve<HitVoiceAvailability>()),
                    new SettingViewDescriptor("記号の読み設定", SettingViewGroup.Voice, 1134, nameof(HitVoiceSignControl), false, cp.Resolve<HitVoiceAvailability>()),
                ]));
    }
}
