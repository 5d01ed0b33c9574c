/*
 * Presents a table selector to a view: the table list in a bindable form, a three-state check flag
 * derived from the counts of all tables and checked tables, commands for toggling checks and
 * following the view's selection, and a context menu. Count observers, commands and menu items are
 * added to _d, so they are released together. Playback and recording menu entries appear only when
 * the container can resolve those services.
 */
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.Recording;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static Cydevex.Extensions.Collections.ObjectModel.ConvertedReadonlyObservableListHelper;
using static Cydevex.Extensions.WPF.Collection.SafeBindableHelper;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Selector;


[Logging("StaticLogger")]
#pragma warning disable CS0436
[Disposable]
public sealed partial class TableSelectorViewModel : BindableBase, IDisposable
{
	public TableSelectorViewModel(TableSelector tableSelector, IContainerProvider provider)
	{
		_logger = LogManager.CreateLogger<TableSelectorViewModel>();
		_d = [];

		TableSelector = tableSelector;
		Tables = tableSelector.TableChapters.MakeSafeBindable();
		var tablesCount = tableSelector.TableChapters.ObserveProperty(x => x.Count, true).ToReadOnlyReactivePropertySlim(tableSelector.TableChapters.Count).AddTo(_d);
		var checksCount = tableSelector.CheckedTableChapters.ObserveProperty(x => x.Count).ToReadOnlyReactivePropertySlim(tableSelector.CheckedTableChapters.Count).AddTo(_d);
		// The initial value is computed from the current counts, so CheckState is right before
		// either count changes.
		CheckState = tablesCount.CombineLatest(checksCount, ToCheckState).ToReadOnlyReactivePropertySlim(ToCheckState(tablesCount.Value, checksCount.Value)).AddTo(_d);
		ToggleCheck = new ReactiveCommand()
			.WithSubscribe(OnToggleCheck, disposable => disposable.AddTo(_d)).AddTo(_d);
		SelectionChanged = new ReactiveCommand<RoutedEventArgs>()
			.WithSubscribe(OnSelectionChanged).AddTo(_d);

		// ToArray runs the iterator once, so menu items and their subscriptions into _d are
		// created only here.
		ContextMenu = CreateContextMenu(provider).ToArray();
	}

	public TableSelector TableSelector { get; }
	public IReadOnlyReactiveProperty<TableChapter?> SelectedTableChapter => TableSelector.SelectedTableChapter;

	public IObservableList<TableChapter> Tables { get; }
	public ReadOnlyReactivePropertySlim<bool?> CheckState { get; }
	public ReactiveCommand ToggleCheck { get; }
	public ReactiveCommand<RoutedEventArgs> SelectionChanged { get; }
	public IReadOnlyList<MenuItemSource> ContextMenu { get; }

	private IEnumerable<MenuItemSource> CreateContextMenu(IContainerProvider provider)
	{
		yield return new MenuItemSource("すべて選択", ApplicationCommands.SelectAll);

		if (provider.TryResolve<IPlayService>() is { } p)
		{
			// Each history procedure becomes a submenu item that takes its label from State and
			// its enabling and action from CanExecute and Execute.
			var pc = p.TableSelectorHistory.ToConverted(procedure => new MenuItemSource(procedure.State, null, procedure.CanExecute, procedure.Execute), true).AddTo(_d);
			yield return new MenuItemSource("再生履歴", pc);
			yield return new MenuItemSource("このテーブルを再生", p.PlayTables).AddTo(_d);
			yield return new MenuItemSource("チェックをつけたテーブルを再生", p.PlayCheckedTables).AddTo(_d);
		}
		if (provider.TryResolve<IRecordService>() is { } t)
		{
			yield return new MenuItemSource("このテーブルを録音", t.RecordSelectedTableChapter).AddTo(_d);
			yield return new MenuItemSource("チェックをつけたテーブルを録音", t.RecordCheckedTableChapter).AddTo(_d);
		}
	}

	private bool CheckItemChangedFlag { get; set; }

	private void OnSelectionChanged(RoutedEventArgs e)
	{
		// Setting SelectedTableChapter could raise this command again; the flag ignores any nested
		// call, and finally clears it even if the assignment throws.
		if (SelectionChangedFlag) return;

		try
		{
			SelectionChangedFlag = true;
			// Only a selector whose selected item is a TableChapter updates the selection; a null
			// or other item leaves it unchanged.
			if (e.OriginalSource is System.Windows.Controls.Primitives.Selector selector && selector.SelectedItem is TableChapter tableChapter)
			{
				TableSelector.SelectedTableChapter.Value = tableChapter;
			}
		}
		finally
		{
			SelectionChangedFlag = false;
		}
	}

	private bool SelectionChangedFlag { get; set; }

	/// <summary>
	/// With 5 tables, 0 checked gives false, 5 gives true, and 2 gives null (partly checked); with
	/// no tables the result is false whatever the checked count.
	/// </summary>
	private bool? ToCheckState(int all, int chk)
	{
		if (all <= 0)
			return false;

		if (chk <= 0)
			return false;

		if (chk >= all)
			return true;

		return null;
	}

	private void OnToggleCheck()
	{
		// Only a fully checked state unchecks everything; false and the partly checked null state
		// both check all.
		switch (CheckState.Value)
		{
			case true:
				TableSelector.UncheckAll();
				break;
			default:
				TableSelector.CheckAll();
				break;
		}
	}
}
