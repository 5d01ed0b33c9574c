using Cydevex.Extensions.Options;
using Cydevex.Documents.PDF;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.PDF;

/// <summary>
/// ファイル読み込みに関する設定
/// </summary>
[RecordObservableMember(typeof(PdfLoadSetting), "CurrentValue", "Internal", false)]
public sealed partial class PdfLoadSettingOwner
    : OptionsOwner<PdfLoadSetting>
{
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="settingRegistry"></param>
    public PdfLoadSettingOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    {
    }
}
