using Prism.Ioc;
using Prism.Modularity;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Export;
using Cydevex.JukeDoX4.Exports.Daisy.Dialog;

namespace Cydevex.JukeDoX4.Exports.Daisy;

/// <summary>
/// Registers the DAISY export service, its dialog and its setting. The service itself checks the
/// grade's export flag.
/// </summary>
public sealed class DaisyExportModule : IModule, IStaticModule
{
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<DaisyExportModule>("DAISY出力プラグイン");

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterJsonOption<DaisyExportSetting, DaisyExportSettingOwner>();
        containerRegistry.RegisterSingleton<Daisy2Dialog>();
        containerRegistry.RegisterSingletonEx<DaisyExportService, DaisyExportService, IDaisyExportService>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
