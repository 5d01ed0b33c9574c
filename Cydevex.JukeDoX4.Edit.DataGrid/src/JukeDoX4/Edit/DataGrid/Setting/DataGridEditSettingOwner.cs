using System.Windows;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Setting;

/// <inheritdoc cref="DataGridEditSetting"/>
[Cydevex.SourceGenerators.Options.RecordObservableMember(typeof(DataGridEditSetting), "CurrentValue", "Internal", false)]
public sealed partial class DataGridEditSettingOwner : Cydevex.Extensions.Options.OptionsOwner<DataGridEditSetting>
{
    /// <summary>
    /// Creates a new instance of the <see cref="DataGridEditSettingOwner"/> class.
    /// </summary>
    /// <param name="settingRegistry">Registry that stores the settings.</param>
    public DataGridEditSettingOwner(Cydevex.Extensions.Options.JsonSettingRegistry settingRegistry)
        : base(settingRegistry) { }
}
