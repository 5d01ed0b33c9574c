/*
 * Main window whose Editor and Selector areas follow the names selected by the document editor;
 * the setting button opens a modal SettingWindow.
 */
using System.Reactive.Linq;
using System.Windows;
using Cydevex.Documents.Editor;
using Prism.Ioc;

namespace Cydevex.JukeDoX4;

/// <summary>
/// モジュールが名前で指定する領域と、選択中の文書のエディタと章選択を持つメイン ウィンドウを表します。
/// </summary>
public partial class ShellWindow : Window
{
    private readonly IContainerProvider _containerProvider;

    public ShellWindow(IContainerProvider containerProvider, IDocumentEditor documentEditor, ViewFactory viewFactory)
    {
        _containerProvider = containerProvider;
        InitializeComponent();
        // エディタ名と章選択名が変わるたびに、その名前のビューへ切り替える。同じ名前は同じビューを表示し直す。空の名前は表示を消す。
        documentEditor.SelectedEditor.ObserveOnDispatcher().Subscribe(x => Editor.Content = viewFactory.GetOrCreate(x));
        // ObserveOnDispatcher sets Content on the UI thread.
        documentEditor.SelectedSelector.ObserveOnDispatcher().Subscribe(x => Selector.Content = viewFactory.GetOrCreate(x));
    }

    private void OnSettingClick(object sender, RoutedEventArgs e)
    {
        var window = _containerProvider.Resolve<SettingWindow>();
        // The shell window owns the dialog, so the dialog stays in front of it while open.
        window.Owner = this;
        window.ShowDialog();
    }
}
