/*
 * Registers the table-editing plugin's services with a Prism container, resolves the table
 * selector before the main window appears, and adds a settings page once the module is
 * initialized. Prism calls RegisterTypes before OnInitialized, so the singletons exist by the time
 * the settings view is registered.
 */
using Prism.Ioc;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX;
using Cydevex.Extensions.WPF.Ioc;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Edit.DataGrid.Highlight;
using Cydevex.JukeDoX4.Edit.DataGrid.Selector;
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;

namespace Cydevex.JukeDoX4.Edit.DataGrid;

/// <summary>
/// テーブル編集プラグイン
/// </summary>
public sealed class DataGridEditModule : Prism.Modularity.IModule, IStaticModule, Cydevex.Extensions.WPF.Prism.Initializing.IInitializer
{
    /// <summary>
    /// The table selector and the highlight and position relays are single instances, so the
    /// editor, the selector view and the playback service all share them.
    /// </summary>
    public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterJsonOption<DataGridEditSetting, DataGridEditSettingOwner>();
        containerRegistry.RegisterSingleton<DataGridHighlight>();
        containerRegistry.RegisterSingleton<DataGridPosition>();
        // The type arguments name TableSelector as both the implementation and a service, with
        // ITableDocumentContext as a further service type for the same singleton.
        containerRegistry.RegisterSingletonEx<TableSelector, TableSelector, ITableDocumentContext>();
        containerRegistry.RegisterSingleton<HighlightingDefinitionProvider>();
    }

    public void InitializeBeforeShowMainWindow(Prism.Ioc.IContainerProvider containerProvider)
    {
        // TableSelectorのDIに必要なためリゾルブしておく
        containerProvider.Resolve<TableSelector>();
    }

    /// <summary>
    /// Left empty because the initializer interface requires this method even though nothing runs
    /// after the main window is shown.
    /// </summary>
    public void InitializeAfterShowMainWindow(Prism.Ioc.IContainerProvider containerProvider)
    {
    }

    /// <summary>
    /// Built once per module instance, carrying the display name "テーブル編集プラグイン".
    /// </summary>
    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<DataGridEditModule>("テーブル編集プラグイン");

    /// <summary>
    /// Adds the settings page.
    /// </summary>
    public void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
    {
        // The factory ignores its container argument and builds a new descriptor titled "テーブル編集設定"
        // that names the view "DataGridEditSettingView", in no group, with AlwaysTrueAvailability.
        containerProvider.Resolve<ISettingViewRegistrator>()
            .Register(cp => new SettingViewDescriptor("テーブル編集設定", SettingViewGroup.None, 110, "DataGridEditSettingView", false, AlwaysTrueAvailability.Instance));
    }
}
