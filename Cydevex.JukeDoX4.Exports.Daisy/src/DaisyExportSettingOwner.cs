/*
 * Holds DaisyExportSetting through OptionsOwner, read from the JsonSettingRegistry it is given;
 * the RecordObservableMember attribute names that record and CurrentValue for this partial class.
 */
using global::Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Exports.Daisy;

/// <summary>
/// DAISY出力の設定。保存先の基準フォルダー、作成者、終了時の動作を保持します。
/// </summary>
[RecordObservableMember(typeof(DaisyExportSetting), nameof(DaisyExportSettingOwner.CurrentValue), "Internal", false)]
public sealed partial class DaisyExportSettingOwner : Cydevex.Extensions.Options.OptionsOwner<DaisyExportSetting>, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging
{
    /// <summary>
    /// The registry goes straight to the base class; no state is added here.
    /// </summary>
    public DaisyExportSettingOwner(Cydevex.Extensions.Options.JsonSettingRegistry settingRegistry) : base(settingRegistry) { }
}
