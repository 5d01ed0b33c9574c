/*
 * Code-behind for the detailed data grid settings view; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Setting;

/// <summary>
/// データグリッドの詳細設定ビュー
/// </summary>
public partial class DataGridEditSettingView : UserControl
{
    /// <summary>
    /// データグリッド設定ビューを初期化
    /// </summary>
    public DataGridEditSettingView()
    {
        InitializeComponent();
    }
}
