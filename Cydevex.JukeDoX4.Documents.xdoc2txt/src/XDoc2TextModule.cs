/*
 * Plugs xdoc2txt text extraction into the application as a statically loaded Prism module.
 * Registration binds the option type to its JSON-backed owner, creates one shared DllAutoLoader
 * and adds the loader as a singleton IDocumentDataLoader. Initialization then adds a settings
 * page.
 */
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Documents.xdoc2txt;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX;
using Cydevex.Extensions.WPF;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Interop;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Loader;
using Cydevex.JukeDoX4.Documents.xdoc2txt.Setting;
using Cydevex.Extensions.WPF.Prism;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.xdoc2txt
{
    // 動的ロードしないモジュールはIStaticModuleを実装すること
    public sealed partial class XDoc2TextModule : IModule, IStaticModule
    {
        public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<XDoc2TextModule>("xdoc2txtドキュメント読み込みプラグイン");
        /// <summary>
        /// The loader joins the other IDocumentDataLoader registrations; DllAutoLoader finds the
        /// library and follows the setting.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Supplies the IOptionsMonitor<XDoc2TxtOption> that the loader's constructor requires.
            containerRegistry.RegisterJsonOption<XDoc2TxtOption, XDoc2TxtOptionOwner>();
            // A singleton, so the loader and any other consumer share one instance and the same
            // library state.
            containerRegistry.RegisterSingleton<DllAutoLoader>();
            containerRegistry.RegisterSingleton<IDocumentDataLoader, XDoc2TextDocumentLoader>();
        }

        /// <summary>
        /// Adds the settings page.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The page's view is found by the name XDoc2TextSettingView, and
            // AlwaysTrueAvailability keeps the page available at all times.
            containerProvider.Resolve<ISettingViewRegistrator>()
                .Register(cp => new SettingViewDescriptor("xdoc2txt読み込み設定", SettingViewGroup.None, 104, "XDoc2TextSettingView", false, AlwaysTrueAvailability.Instance));
        }
    }
}
