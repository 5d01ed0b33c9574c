using System.Windows.Controls;

namespace Cydevex.JukeDoX4.Auth.Offline;

/// <summary>
/// OfflineCacheList.xaml の相互作用ロジック
/// </summary>
public partial class OfflineCacheList : UserControl
{
    /// <summary>
    /// Only loads the XAML. The bindings come from the data context.
    /// </summary>
    public OfflineCacheList()
    {
        InitializeComponent();
    }
}
