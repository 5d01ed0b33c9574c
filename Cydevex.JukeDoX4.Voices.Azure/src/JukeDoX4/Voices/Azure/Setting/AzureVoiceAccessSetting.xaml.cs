using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

/// <summary>
/// AzureVoiceAccessSetting.xaml の相互作用ロジック
/// </summary>
public partial class AzureVoiceAccessSetting : UserControl
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AzureVoiceAccessSetting()
    {
        // Loads the XAML; RegionComboBox is null until this runs.
        InitializeComponent();
    }
}
