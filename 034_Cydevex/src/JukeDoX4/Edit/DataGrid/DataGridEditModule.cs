using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Edit.DataGrid.Selector;

namespace Cydevex.JukeDoX4.Edit.DataGrid;

/// <summary>
/// テーブル編集プラグイン
/// </summary>
public sealed class DataGridEditModule : IStaticModule, Cydevex.Extensions.WPF.Prism.Initializing.IInitializer
{
    /// <summary>
    /// Runs before the main window opens, so TableSelector is created here ahead of anything that
    /// takes it through dependency injection.
    /// </summary>
    public void InitializeBeforeShowMainWindow(Prism.Ioc.IContainerProvider containerProvider)
    {
        // TableSelectorのDIに必要なためリゾルブしておく
        containerProvider.Resolve<TableSelector>();
    }

    /// <summary>
    /// Nothing needs to happen once the main window is shown.
    /// </summary>
    public void InitializeAfterShowMainWindow(Prism.Ioc.IContainerProvider containerProvider)
    {
    }

    public ModuleDescription ModuleDescription { get; } = ModuleDescription.Create<DataGridEditModule>("テーブル編集プラグイン");

    /// <summary>
    /// No work is needed at module initialization.
    /// </summary>
    public void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
    {
    }
}
