/*
 * Plugs the recording feature into the host through Prism. Types are registered first, and a
 * settings page entry is added once the container is built. The function lock, the encode profiles
 * and the dialog service are registered as singletons, so every consumer shares one lock and one
 * profile list. RecordingSetting is bound to RecordingSettingOwner as a JSON option.
 */
using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Recording;
using Cydevex.JukeDoX4.Recording.Dialog;
using Cydevex.JukeDoX4.Recording.Setting;

namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// Registers the recording service, its dialog, the recording setting and the encode profiles, and
/// puts the recording settings page behind the recording function lock.
/// </summary>
public sealed class RecordingModule : IModule, IStaticModule
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<RecordingModule>("録音プラグイン");

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IRecordingFunctionLock, RecordingFunctionLock>();
        containerRegistry.RegisterJsonOption<RecordingSetting, RecordingSettingOwner>();
        containerRegistry.RegisterSingleton<EncodeProfiles>();
        containerRegistry.RegisterSingleton<IRecordingDialogService, RecordingDialogService>();
        containerRegistry.RegisterSingletonEx<RecordService, RecordService, IRecordService>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        // The entry is given as a factory, so the lock comes from the provider that the factory
        // receives rather than being resolved at this point.
        containerProvider.Resolve<SettingViewRegistry>().Register(
            cp => new SettingViewDescriptor("録音設定",
                SettingViewGroup.None,
                100,
                "RecordingSettingView",
                false,
                cp.Resolve<IRecordingFunctionLock>()));
    }
}
