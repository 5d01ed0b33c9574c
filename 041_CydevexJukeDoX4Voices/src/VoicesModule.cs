using Cydevex.JukeDoX4.Voices.Dictionary;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Setting;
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
    var voiceRegistry = containerProvider.Resolve<CompositeVoiceRegistry>();
    var settings = containerProvider.Resolve<LanguageVoiceProvider>();
    // Defaults are rebuilt from the registered voices only when no per-language choice is stored,
    // so saved choices survive restarts.
    if (settings.LanguageVoices.Count <= 0)
      settings.Clear(voiceRegistry);

    using IDataStoreContext store = ((IDataStoreProvider)containerProvider.Resolve<IVoiceDictionaryDataStoreProvider>()).Open(true);
    store.Current.Initialize();
  }

  public void InitializeAfterShowMainWindow(IContainerProvider containerProvider) { }

  public void OnInitialized(IContainerProvider containerProvider) { }
}
