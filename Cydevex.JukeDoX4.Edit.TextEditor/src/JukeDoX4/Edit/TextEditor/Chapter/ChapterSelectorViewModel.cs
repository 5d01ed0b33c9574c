/*
 * A WPF view model over a ChapterSelector that exposes its text chapters as a bindable list and
 * derives a three-state check value from the total and checked chapter counts. It also offers
 * commands that toggle all checks, select all chapters and pass list selection back to the
 * selector, and it builds a context menu from whichever play and record services the container can
 * resolve. Every subscription and derived item is added to _d, so disposing the view model
 * releases them together.
 */
using System;
using Cydevex.Documents.DataModel.Chapter;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Prism.Mvvm;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.WPF.Menus;
using Prism.Ioc;
using Reactive.Bindings;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.Recording;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Chapter;

[Disposable("_d")]
public sealed partial class ChapterSelectorViewModel : BindableBase
{
    private readonly ChapterSelector _chapterSelector;

    public ChapterSelectorViewModel(ChapterSelector chapterSelector, IContainerProvider provider)
    {
        _chapterSelector = chapterSelector;
        Chapters = _chapterSelector.TextChapters.MakeSafeBindable();

        // Passing true makes each count stream emit the current count at once, not only on later
        // changes.
        var allCount = _chapterSelector.TextChapters
            .ObserveProperty(x => x.Count, true)
            .ToReadOnlyReactivePropertySlim(_chapterSelector.TextChapters.Count)
            .AddTo(_d);
        var checkCount = _chapterSelector.CheckedTextChapters
            .ObserveProperty(x => x.Count, true)
            .ToReadOnlyReactivePropertySlim(_chapterSelector.CheckedTextChapters.Count)
            .AddTo(_d);

        // The initial value is computed synchronously, so CheckState.Value is valid before either
        // count changes; CombineLatest then recomputes it when either count changes.
        CheckState = allCount.CombineLatest(checkCount, ToCheckState)
            .ToReadOnlyReactivePropertySlim(ToCheckState(allCount.Value, checkCount.Value))
            .AddTo(_d);

        ToggleCheck = new ReactiveCommand()
            .WithSubscribe(OnToggleCheck, d => d.AddTo(_d))
            .AddTo(_d);
        SelectAll = new ReactiveCommand()
            .WithSubscribe(chapterSelector.SelectAll)
            .AddTo(_d);
        SelectionChanged = new ReactiveCommand<System.Windows.RoutedEventArgs>()
            .WithSubscribe(OnSelectionChanged)
            .AddTo(_d);

        // The menu is built once here, so a service that is not registered at this point never
        // gets its items.
        ContextMenuItems = ToContextMenu(provider);
    }

    public IReadOnlyReactiveProperty<TextChapter?> SelectedTextChapter => _chapterSelector.SelectedTextChapter;
    public IObservableList<TextChapter> Chapters { get; }
    public ReactiveCommand SelectAll { get; }
    public ReactiveCommand<System.Windows.RoutedEventArgs> SelectionChanged { get; }
    public IReadOnlyList<MenuItemSource> ContextMenuItems { get; }

    public ReadOnlyReactivePropertySlim<bool?> CheckState { get; }
    public ReactiveCommand ToggleCheck { get; }


    private IReadOnlyList<MenuItemSource> ToContextMenu(IContainerProvider provider)
    {
        // ToArray runs the iterator right away, so services are resolved and disposables are
        // registered once, in the constructor, rather than on every enumeration.
        return CreateItems().ToArray();

        IEnumerable<MenuItemSource> CreateItems()
        {
            yield return new MenuItemSource("すべて選択", ApplicationCommands.SelectAll);

            if (provider.TryResolve<IPlayService>() is { } playService)
            {
                // The history list is converted item by item with a live mapping: each procedure
                // becomes a menu item labelled by its State, and the converted list is disposed
                // with the view model.
                IReadonlyObservableList<MenuItemSource> history = playService.ChapterSelectorHistory
                    .ToConverted<StateModelProcedure<string>, MenuItemSource>(
                        procedure => new MenuItemSource(procedure.State, (IObservable<string>?)null, procedure.CanExecute, procedure.Execute),
                        true)
                    .AddTo(_d);
                yield return new MenuItemSource("再生履歴", history);
                yield return new MenuItemSource("この見出しを再生", playService.PlayChapters)
                    .AddTo(_d);
                yield return new MenuItemSource("チェックをつけた見出しを再生", playService.PlayCheckedChapters)
                    .AddTo(_d);
            }

            if (provider.TryResolve<IRecordService>() is { } recordService)
            {
                yield return new MenuItemSource("この見出しを録音", recordService.RecordTextChapter)
                    .AddTo(_d);
                yield return new MenuItemSource("チェックをつけた見出しを録音", recordService.RecordCheckedTextChapters)
                    .AddTo(_d);
            }
        }
    }

    /// <summary>
    /// A re-entrancy guard: if SelectChapter synchronously raises another selection change, the
    /// nested call returns early instead of recursing.
    /// </summary>
    private bool SelectionChangedFlag { get; set; }

    private void OnSelectionChanged(System.Windows.RoutedEventArgs e)
    {
        if (SelectionChangedFlag) return;

        try
        {
            SelectionChangedFlag = true;

            // The command acts only when the event comes from a Selector whose selected item is a
            // TextChapter; a null selection or any other source is ignored.
            if (e.OriginalSource is Selector
                {
                    SelectedItem: TextChapter chapter
                })
            {
                _chapterSelector.SelectChapter(chapter);
            }
        }
        finally
        {
            // Resetting the flag in finally means an exception from SelectChapter does not block
            // later selection changes.
            SelectionChangedFlag = false;
        }
    }

    /// <summary>
    /// With 5 chapters, 0 checked gives false, 5 checked gives true and 2 checked gives null
    /// (indeterminate); an empty list always gives false.
    /// </summary>
    private bool? ToCheckState(int all, int chk)
    {
        if (all <= 0) return false;
        if (chk <= 0) return false;
        if (chk >= all) return true;
        return default;
    }

    /// <summary>
    /// Only a fully checked state unchecks everything; false and the indeterminate null both check
    /// all, so 2 of 5 checked becomes 5 of 5.
    /// </summary>
    private void OnToggleCheck()
    {
        var checkState = CheckState.Value;
        if (checkState != null)
            if (checkState == true)
                _chapterSelector.UncheckAll();
            else
                _chapterSelector.CheckAll();
        else
            _chapterSelector.CheckAll();
    }
}
