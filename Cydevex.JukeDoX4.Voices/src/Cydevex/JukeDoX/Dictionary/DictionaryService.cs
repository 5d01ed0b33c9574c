/*
 * Shows a single dictionary window that is built in code: a list of descriptors sorted by priority
 * on the left, and the selected dictionary's editor on the right. Each ShowDictionary call stores
 * the word and reading, creates the window if needed, and changes the selection, which fires
 * Navigate. Navigate disposes the previous editor and its context, then builds a new view and view
 * model. Closing the window clears the editor and the window reference, so the next call builds a
 * fresh window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Reactive.Bindings;

namespace Cydevex.JukeDoX.Dictionary;

/// <summary>
/// 登録されている辞書の一覧と、辞書画面を提供する。辞書画面は左に辞書の一覧、右に選んだ辞書の編集画面を表示する
/// </summary>
public sealed class DictionaryService : IDictionaryService
{
    /// <summary>
    /// The container provider resolves views by name; the service provider builds the view models
    /// and editor contexts.
    /// </summary>
    private readonly IContainerProvider _containerProvider;
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// _window is non-null only while the window is open; _list and _content are replaced whenever
    /// the window is rebuilt.
    /// </summary>
    private Window? _window;
    private ListBox? _list;
    private ContentControl? _content;
    private DictionaryEditorContext? _context;
    /// <summary>
    /// Kept in fields because Navigate is reached through SelectionChanged, not called with these
    /// values directly.
    /// </summary>
    private string? _word;
    private string? _reading;

    /// <summary>
    /// 辞書は優先度の小さい順に並べる
    /// </summary>
    public DictionaryService(IReadOnlyList<IDictionaryDescriptor> dictionaryDescriptors, IContainerProvider containerProvider, IServiceProvider serviceProvider)
    {
        _containerProvider = containerProvider;
        _serviceProvider = serviceProvider;
        // Enumerable.OrderBy is stable, so descriptors with equal priority keep their registration
        // order.
        DictionaryDescriptors = new ReactivePropertySlim<IDictionaryDescriptor[]>(dictionaryDescriptors.OrderBy(x => x.Priority).ToArray());
    }

    public IReadOnlyReactiveProperty<IDictionaryDescriptor[]> DictionaryDescriptors { get; }

    /// <summary>
    /// 種類の一致する辞書を開く。登録されていない種類のときは先頭の辞書を開く
    /// </summary>
    public void ShowDictionary(DictionaryType dictionaryType)
        => ShowDictionary(null, null, DictionaryDescriptors.Value.FirstOrDefault(x => x.DictionaryType == dictionaryType));

    public void ShowDictionary(string? word, string? reading, IDictionaryDescriptor? descriptor)
    {
        // The fields must be set before the selection changes below, because changing the
        // selection runs Navigate synchronously, and Navigate reads them.
        _word = word;
        _reading = reading;
        // After the window is closed, _window is null while _list is still set, so this check
        // rebuilds every part of the window.
        if (_window is null || _list is null)
        {
            _list = new ListBox { ItemsSource = DictionaryDescriptors.Value, DisplayMemberPath = nameof(IDictionaryDescriptor.Name), MinWidth = 160 };
            _content = new ContentControl();
            DockPanel.SetDock(_list, Dock.Left);
            _window = new Window { Title = "辞書", Width = 1000, Height = 640, Content = new DockPanel { Children = { _list, _content } } };
            // A cleared selection passes null, which closes the current editor without opening
            // another.
            _list.SelectionChanged += (_, _) => Navigate(_list.SelectedItem as IDictionaryDescriptor);
            _window.Closed += (_, _) =>
            {
                // Navigating to null disposes the editor and its context before the window
                // reference is dropped.
                Navigate(null);
                _window = null;
            };
            _window.Show();
        }

        // 同じ辞書でも単語を入れ直すため、選択を外してから選び直す
        _list.SelectedItem = null;
        // With no descriptor, the first one is selected; if the list is empty this is null and no
        // editor is opened.
        _list.SelectedItem = descriptor ?? DictionaryDescriptors.Value.FirstOrDefault();
        _window.Activate();
    }

    /// <summary>
    /// 前の編集画面とその文脈を閉じてから、辞書の画面をナビゲーション名で作る。ビューモデルはビューと同じ名前空間の「ビュー名 + ViewModel」
    /// </summary>
    private void Navigate(IDictionaryDescriptor? descriptor)
    {
        // Nothing to do before the window has been built.
        if (_content is null) return;
        ((_content.Content as FrameworkElement)?.DataContext as IDisposable)?.Dispose();
        _content.Content = null;
        // Not awaited; DictionaryEditorContext finishes disposing before it returns, because its
        // work is synchronous.
        _context?.DisposeAsync();
        _context = null;
        if (descriptor is null) return;

        // Resolves the view by the name it was registered under as object in the voice modules.
        var view = (FrameworkElement)_containerProvider.Resolve(typeof(object), descriptor.NavigateName);
        var viewType = view.GetType();
        // A type named Foo.BarView maps to Foo.BarViewModel, and Foo.BarControl maps to
        // Foo.BarControlViewModel; throwOnError set to true makes a missing type throw.
        var viewModelType = viewType.Assembly.GetType(viewType.FullName + (viewType.Name.EndsWith("View") ? "Model" : "ViewModel"), true)!;
        // A fresh context carries the word and reading from the most recent ShowDictionary call.
        _context = new DictionaryEditorContext(_word, _reading, _serviceProvider);
        // ActivatorUtilities passes the context as an explicit argument and fills the other
        // constructor parameters from the service provider.
        view.DataContext = ActivatorUtilities.CreateInstance(_serviceProvider, viewModelType, _context);
        _content.Content = view;
    }
}
