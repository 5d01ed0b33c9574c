/*
 * Registers the playback stack and plugs its views into the shell. RegisterTypes hands all
 * non-view work to RegisterServices, then adds the play history dialog. OnInitialized relies on
 * those registrations: it resolves the region manager and the settings registry, then attaches the
 * transport toolbar and three settings pages. Finalization is always allowed.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Cydevex.Extensions;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Windows.Audio.Player;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Initializing;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.JukeDoX4.Playback.LowLevel.Chapter;
using Cydevex.JukeDoX4.Playback.LowLevel.File;
using Cydevex.JukeDoX4.Playback.LowLevel.FileList;
using Cydevex.JukeDoX4.Playback.PositionSaving;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.JukeDoX4.Playback.Transport;

namespace Cydevex.JukeDoX4.Playback;

/// <summary>
/// Registers the playback services, the transport toolbar and the playback settings pages; the
/// startup and shutdown hooks do nothing.
/// </summary>
public sealed class PlaybackModule : IModule, IStaticModule, IInitializer, IFinalizer
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<PlaybackModule>("再生プラグイン");

    public bool CanFinalize(IContainerProvider containerProvider)
    {
        // Always true; no state is held here for Finalize to release.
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

    /// <summary>
    /// Prism calls this before OnInitialized, so everything registered here can be resolved there.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        RegisterServices(containerRegistry);
        // The dialog is keyed by the view's type name, so callers that open it must pass that same
        // string.
        containerRegistry.RegisterDialog<PlayHistory, PlayHistoryViewModel>(nameof(PlayHistory));
    }

    /// <summary>
    /// Everything but the views, which need WPF, so the playback services can also be set up
    /// without a window.
    /// </summary>
    internal static void RegisterServices(IContainerRegistry containerRegistry)
    {
        // One shared instance, because each settings descriptor below resolves it and all three
        // pages should see the same lock.
        containerRegistry.RegisterSingleton<IPlaybackFunctionLock, PlaybackFunctionLock>();
        containerRegistry.RegisterJsonOption<PlaybackOption, PlaybackOptionOwner>();
        containerRegistry.RegisterJsonOption<PlayerOption, PlayerOptionOwner>();
        // The factory and the initializer are single instances, so every player the factory hands
        // out comes from the same setup.
        containerRegistry.RegisterSingleton<IPlayerFactory, PlayerFactory>();
        containerRegistry.RegisterSingleton<IWavePlayerInitializer, WavePlayerInitializer>();
        containerRegistry.RegisterSingleton<PlaybackService>();
        containerRegistry.RegisterSingleton<ChapterPlay>();
        containerRegistry.RegisterSingleton<FilePlay>();
        containerRegistry.RegisterSingleton<FileListPlay>();
        containerRegistry.RegisterSingleton<LowLevelPlay>();
        containerRegistry.RegisterSingleton<LastPositionSaveService>();
        containerRegistry.RegisterSingletonEx<CompositePlaybackService, CompositePlaybackService, IPlayService>();
        containerRegistry.RegisterSingleton<IPlayHistoryDialog, PlayHistoryDialog>();
        containerRegistry.RegisterSingleton<PlaybackToolBarViewModel>();
    }

    /// <summary>
    /// The toolbar goes into the region named "PlaybackToolBar"; the shell must declare a region
    /// with exactly that name, or the view is never shown.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        // 再生・一時停止・停止・前へ・次へのボタンをシェルのツールバーに置く。
        containerProvider.Resolve<IRegionManager>().RegisterViewWithRegion<PlaybackToolBar>("PlaybackToolBar");

        // Order numbers count within a group: the two Playback pages sort as 0 and 1, and the
        // Player page is 0 in its own group. Each factory gets the container, so the lock is
        // resolved only when a descriptor is built.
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
