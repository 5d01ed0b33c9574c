/*
 * Lists the setting pages that modules registered and shows the view for the selected page.
 * ViewFactory creates a new view on each selection.
 */
using System.Windows;
using System.Windows.Controls;
using Cydevex.JukeDoX;

namespace Cydevex.JukeDoX4;

/// <summary>
/// モジュールが登録した設定画面をグループと順序で並べて表示するウィンドウを表します。
/// </summary>
public partial class SettingWindow : Window
{
    private readonly ViewFactory _viewFactory;

    public SettingWindow(SettingViewRegistry registry, ViewFactory viewFactory)
    {
        _viewFactory = viewFactory;
        InitializeComponent();
        // 利用できない画面は一覧に出さない。下位の画面は親の後に並べる。
        Pages.ItemsSource = registry.Descriptors
            .OrderBy(x => x.ViewGroup).ThenBy(x => x.Order)
            .SelectMany(x => new[] { x }.Concat((x.SubItems ?? []).OrderBy(s => s.Order)))
            .Where(x => x.Availability.Available.Value)
            .ToArray();
    }

    /// <summary>
    /// 指定した画面を選択した状態にします。
    /// </summary>
    public void Navigate(string navigateTarget)
    {
        // Gives null when no page has that target, including pages left out as unavailable;
        // nothing is selected then.
        Pages.SelectedItem = Pages.Items.Cast<SettingViewDescriptor>().FirstOrDefault(x => x.NavigateTarget == navigateTarget);
    }

    private void OnPageSelected(object sender, SelectionChangedEventArgs e)
    {
        // Create, not GetOrCreate, so each selection and each window builds a new view, and
        // leaving a page discards its view.
        Page.Content = Pages.SelectedItem is SettingViewDescriptor descriptor ? _viewFactory.Create(descriptor.NavigateTarget) : null;
    }
}
