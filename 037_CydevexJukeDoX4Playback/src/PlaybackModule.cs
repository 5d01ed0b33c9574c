using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.JukeDoX;

namespace Cydevex.JukeDoX4.Playback;

/// <summary>
/// Registers the playback settings pages once the container is ready; the startup and shutdown
/// hooks do nothing.
/// </summary>
public sealed class PlaybackModule : IModule, IStaticModule, IInitializer, IFinalizer
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<PlaybackModule>("再生プラグイン");

    /// <summary>
    /// Shutdown is never blocked by this module.
    /// </summary>
    public bool CanFinalize(IContainerProvider containerProvider)
    {
        return true;
    }

    public void Finalize(IContainerProvider containerProvider)
    {
    }

    public void InitializeBeforeShowMainWindow(IContainerProvider containerProvider)
    {
    }

    public void InitializeAfterShowMainWindow(IContainerProvider containerProvider)
    {
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        // All three pages take the same playback function lock, so they are gated together; the
        // group and order number place each page, e.g. order 0 and 1 put reading-aloud before the
        // reading-table page.
        containerProvider.Resolve<SettingViewRegistry>().Register(
            cp => new SettingViewDescriptor("読み上げ設定",
                SettingViewGroup.Playback,
                0, 
                "PlaybackSettingView", 
                false, 
                cp.Resolve<IPlaybackFunctionLock>()),
            cp => new SettingViewDescriptor("読み上げテーブル設定",
                SettingViewGroup.Playback,
                1, 
                "PlaybackTableSettingView", 
                false, 
                cp.Resolve<IPlaybackFunctionLock>()),
            cp => new SettingViewDescriptor("音声再生デバイス設定",
                SettingViewGroup.Player,
                0, 
                "PlayerSettingView", 
                false, 
                cp.Resolve<IPlaybackFunctionLock>())
            );
    }
}
