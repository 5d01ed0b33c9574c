using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Voices.Azure.Setting;

/// <summary>
/// AzureVoiceControl.xaml の相互作用ロジック
/// </summary>
public partial class AzureVoiceControl : UserControl
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AzureVoiceControl()
    {
        // Loads the XAML for this control.
        InitializeComponent();
    }
}
