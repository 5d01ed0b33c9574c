/*
 * Backs the text editor control. It shares the chapter selector's document, caret and selection,
 * and turns the color settings into brushes and a pen that follow setting changes. It also builds
 * the context menu and three toolbars once, in the constructor. Playback, recording and
 * translation entries appear only when the container can resolve the matching service. Commands
 * and subscriptions created along the way are mostly added to _d, so they are released with the
 * view model. The tag submenus are observables rebuilt whenever the allowed tags or a tag's values
 * change, while the dictionary submenu is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Prism.Ioc;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Extensions.WPF.Menus;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Extensions.WPF.TextEditor.Behaviors;
using Cydevex.Extensions.WPF.TextEditor.Highlight;
using Cydevex.Extensions.WPF.TextEditor.Position;
using Cydevex.Extensions.WPF.ToolBar;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Edit.TextEditor.Chapter;
using Cydevex.JukeDoX4.Edit.TextEditor.Highlight;
using Cydevex.JukeDoX4.Edit.TextEditor.Setting;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.Recording;
using Cydevex.JukeDoX.Translation;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Editor;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class TextEditControlViewModel : BindableBase, IAutoSelectList
{
	/// <summary>
	/// Used only by the commands of the tag-value menu items, each of which inserts its tag and
	/// value through this publisher.
	/// </summary>
	private readonly ITagInputPublisher _inputPublisher;
	/// <summary>
	/// Kept so HighlightingDefinition can forward the provider's reactive property instead of
	/// copying its current value.
	/// </summary>
	private readonly HighlightingDefinitionProvider _highlightingDefinitionProvider;

	public TextEditControlViewModel(
		TextEditSettingOwner settingManager,
		ITagRegistry tagRegistry,
		ITagInputPublisher inputPublisher,
		ITagInputSubscriber inputSubscriber,
		ChapterSelector chapterSelector,
		HighlightingDefinitionProvider highlightingDefinitionProvider,
		TextEditorHighlight textEditorHighlight,
		TextEditorPosition textEditorPosition,
		IDictionaryService dictionaryService,
		IContainerProvider provider
	)
	{
		TagRegistry = tagRegistry;
		_inputPublisher = inputPublisher;
		TagInputSubscriber = inputSubscriber;
		ChapterSelector = chapterSelector;
		_highlightingDefinitionProvider = highlightingDefinitionProvider;
		HighlightInfoReceiver = textEditorHighlight;
		TextEditorPosition = textEditorPosition;
		SettingOwner = settingManager;

		// These are the same instances that ChapterSelector exposes, so the editor binds to the
		// chapter selector's document, caret and selection rather than holding state of its own.
		TextDocument = ChapterSelector.TextDocument;
		Caret = ChapterSelector.Caret;
		Selection = ChapterSelector.Selection;

		// Each color setting is observed and mapped to a brush through SolidColorBrushCache. The
		// initial value is computed from the setting's current value, so the property holds a
		// brush before any change notification arrives.
		Foreground = SettingOwner.ObserveProperty(x => x.Foreground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.Foreground))
			.AddTo(_d);
		Background = SettingOwner.ObserveProperty(x => x.Background)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.Background))
			.AddTo(_d);
		SelectionForeground = SettingOwner.ObserveProperty(x => x.SelectionForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectionForeground))
			.AddTo(_d);
		SelectionBackground = SettingOwner.ObserveProperty(x => x.SelectionBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectionBackground))
			.AddTo(_d);
		// The selection border has no setting of its own: it is derived from SelectionBackground
		// as a pen built with the argument 1, and the initial value is built by the overload that
		// takes only the color.
		SelectionBorder = SettingOwner.ObserveProperty(x => x.SelectionBackground)
			.Select(x => SolidColorBrushPenCache.Get(x, 1))
			.ToReadOnlyReactivePropertySlim(SolidColorBrushPenCache.Get(SettingOwner.SelectionBackground))
			.AddTo(_d);
		ReadingBrush = SettingOwner.ObserveProperty(x => x.ReadingColor)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.ReadingColor))
			.AddTo(_d);
		// Created with the default value false and exposed only through the read-only interface.
		ShowPlayControl = new ReactivePropertySlim<bool>();
		// Enabled by ChapterSelector.CanSave, starting enabled until CanSave first emits, and runs
		// ChapterSelector.Save when executed.
		Save = ChapterSelector.CanSave
			.ToReactiveCommand(true)
			.WithSubscribe(ChapterSelector.Save)
			.AddTo(_d);

		// Save must exist before this line because the context menu and edit toolbar capture it.
		// ToArray runs each iterator exactly once. The iterators add commands and items to _d as
		// they run, so enumerating them again would create duplicates.
		ContextMenu = CreateContextMenu(provider, tagRegistry, dictionaryService).ToArray();
		EditToolbar = CreateEditToolBar().ToArray();
		PlaybackToolbar = CreatePlayToolBar(provider).ToArray();
		RecordingToolBar = CreateRecordToolBar(provider).ToArray();
	}

	public TextEditSettingOwner SettingOwner { get; }

	public TextEditorHighlight HighlightInfoReceiver { get; }

	public TextEditorPosition TextEditorPosition { get; }

	public ITagRegistry TagRegistry { get; }

	public ITagInputSubscriber TagInputSubscriber { get; }
	public ChapterSelector ChapterSelector { get; }
	public TextDocument TextDocument { get; }
	public ReactivePropertySlim<Caret> Caret { get; }
	public ReactivePropertySlim<ICSharpCode.AvalonEdit.Editing.Selection> Selection { get; }

	/// <summary>
	/// Forwards the provider's property, so highlighting changes reach the view without this class
	/// re-raising them.
	/// </summary>
	public IReadOnlyReactiveProperty<IHighlightingDefinition> HighlightingDefinition => _highlightingDefinitionProvider.HighlightingDefinition;

	public ReadOnlyReactivePropertySlim<Brush> Foreground { get; }

	public ReadOnlyReactivePropertySlim<Brush> Background { get; }

	public ReadOnlyReactivePropertySlim<Brush> SelectionForeground { get; }

	public ReadOnlyReactivePropertySlim<Brush> SelectionBackground { get; }

	public ReadOnlyReactivePropertySlim<Pen> SelectionBorder { get; }


	public ReadOnlyReactivePropertySlim<Brush> ReadingBrush { get; }

	public IReadOnlyReactiveProperty<bool> ShowPlayControl { get; }

	public ReactiveCommand Save { get; }
	public IReadOnlyList<MenuItemSource> ContextMenu { get; }
	public IReadOnlyList<IToolBarSource> EditToolbar { get; }
	public IReadOnlyList<IToolBarSource> PlaybackToolbar { get; }
	public IReadOnlyList<IToolBarSource> RecordingToolBar { get; }

	/// <summary>
	/// Returns the registry's regular expressions as they are, with no filtering or ordering.
	/// </summary>
	public IEnumerable<Regex> AllPattern()
	{
		return TagRegistry.GetAll();
	}

	/// <summary>
	/// Builds the standard edit commands first, then the optional playback, recording and
	/// translation groups, and last the tag and dictionary submenus, which are always present.
	/// </summary>
	private IEnumerable<MenuItemSource> CreateContextMenu(IContainerProvider provider, ITagRegistry tagRegistry, IDictionaryService dictionaryService)
	{
		yield return new MenuItemSource("切り取り(_X)", ApplicationCommands.Cut);
		yield return new MenuItemSource("コピー(_C)", ApplicationCommands.Copy);
		yield return new MenuItemSource("貼り付け(_V)", ApplicationCommands.Paste);
		yield return new MenuItemSource("元に戻す(_Z)", ApplicationCommands.Undo);
		yield return new MenuItemSource("やり直し(_Y)", ApplicationCommands.Redo);
		yield return new MenuItemSource("検索(_F)", ApplicationCommands.Find);
		yield return new MenuItemSource("保存", Save);

		// The playback history submenu converts each history procedure into an item with its State
		// as header, no command object, and the procedure's CanExecute and Execute delegates. The
		// converted collection is added to _d.
		if (provider.TryResolve<IPlayService>() is { } ps)
		{
			//再生履歴サブメニュー
			yield return new MenuItemSource(
				"再生履歴",
				ps.TextEditorHistory
					.ToConverted(procedure => new MenuItemSource(procedure.State, null, procedure.CanExecute, procedure.Execute))
					.AddTo(_d));

			//編集中のテキストを最初から再生
			yield return new MenuItemSource("編集中のテキストを最初から再生", ps.PlayEditingText)
				.AddTo(_d);

			//カーソルから再生
			yield return new MenuItemSource("カーソルから再生", ps.PlayAfterCaret)
				.AddTo(_d);

			//選択範囲を再生
			yield return new MenuItemSource("選択範囲を再生", ps.PlaySelected)
				.AddTo(_d);

			//選択範囲をループ再生
			yield return new MenuItemSource("選択範囲をループ再生", ps.PlaySelectedLoop)
				.AddTo(_d);
		}

		if (provider.TryResolve<IRecordService>() is { } rs)
		{
			//編集中のテキストを最初から録音
			yield return new MenuItemSource("編集中のテキストを最初から録音", rs.RecordEditingText)
				.AddTo(_d);

			//カーソルから録音
			yield return new MenuItemSource("カーソルから録音", rs.RecordTextAfterCaret)
				.AddTo(_d);

			//選択範囲を録音
			yield return new MenuItemSource("選択範囲を録音", rs.RecordSelectedText)
				.AddTo(_d);
		}

		if (provider.TryResolve<ITextEditorTranslationService>() is { } trs)
		{
			//選択範囲を翻訳
			yield return new MenuItemSource("選択範囲を翻訳", trs.Translate)
				.AddTo(_d);
		}

		yield return GetTagMenuItems(tagRegistry);

		yield return GetDictionaryMenuItems(dictionaryService);
	}


	/// <summary>
	/// Produces one "タグ" item whose children are an observable list, so the submenu is regenerated
	/// when InputAllowedTags emits.
	/// </summary>
	private MenuItemSource GetTagMenuItems(ITagRegistry tagRegistry)
	{
		return new MenuItemSource("タグ", ObserveTagMenuItems(tagRegistry));


		IObservable<IReadOnlyList<MenuItemSource>> ObserveTagMenuItems(ITagRegistry tr)
		{
			// The allowed tags are wrapped in a read-only reactive property, and every emitted
			// list is rebuilt into a fresh array of items.
			return tr.InputAllowedTags.ToReadOnlyReactivePropertySlim()
				.Select(l => EnumerateTagMenuItems(l).ToArray().ToReadOnlyList());
		}

		IEnumerable<MenuItemSource> EnumerateTagMenuItems(IReadOnlyList<ITag> tags)
		{
			// Tags are sorted by GuiPriority and then grouped, so members of one group sit
			// together and groups appear in order of their first tag. Example: A(group 1, priority
			// 1), B(group 2, priority 2), C(group 1, priority 3) gives A, C, B.
			foreach (var d in tags.OrderBy(x => x.GuiPriority)
				.         GroupBy(x => x.Group)
				.         SelectMany(x => x))
			{
				yield return new MenuItemSource(d.Summary, ObserveTagValueMenuItems(d));
			}


			// Each tag's submenu follows its own Values observable and is rebuilt on every
			// emission, independently of the outer tag list.
			IObservable<IReadOnlyList<MenuItemSource>> ObserveTagValueMenuItems(ITag tag)
			{
				return tag.Values.Select(l => EnumerateTagValueMenuItems(tag, l).ToArray().ToReadOnlyList());
			}

			IEnumerable<MenuItemSource> EnumerateTagValueMenuItems(ITag tag, IReadOnlyList<TagValue> tagValues)
			{
				foreach (var d in tagValues)
				{
					yield return GetTagValueMenuItem(tag, d);
				}
			}

			// A new command is made for each value each time the list is rebuilt; executing it
			// calls InputTag with the captured tag and value.
			MenuItemSource GetTagValueMenuItem(ITag tag, TagValue value)
			{
				var c = new ReactiveCommand();
				c.WithSubscribe(() => _inputPublisher.InputTag(tag, value))
					.AddTo(_d);
				return new MenuItemSource(value.Value, c);
			}
		}
	}


	/// <summary>
	/// Built once from DictionaryDescriptors.Value through Observable.Return, so dictionaries added
	/// or removed later do not change this submenu.
	/// </summary>
	private MenuItemSource GetDictionaryMenuItems(IDictionaryService dictionaryService)
	{
		return new MenuItemSource(
			"選択範囲を辞書登録",
			ObserveDictionaryMenuItems(dictionaryService));


		IObservable<IReadOnlyList<MenuItemSource>> ObserveDictionaryMenuItems(IDictionaryService vd)
		{
			return Observable.Return(EnumerateDictionaryMenuItems(vd).ToArray().ToReadOnlyList());
		}

		IEnumerable<MenuItemSource> EnumerateDictionaryMenuItems(IDictionaryService dictionaries)
		{
			foreach (var d in dictionaries.DictionaryDescriptors.Value)
			{
				yield return GetDictionaryMenuItem(d);
			}
		}

		MenuItemSource GetDictionaryMenuItem(IDictionaryDescriptor voiceDictionary)
		{
			// The command is enabled while the selected text is non-empty and starts enabled. The
			// handler therefore re-reads the current text and skips the call when it is null or
			// empty.
			var c = ChapterSelector.SelectedText.Select(x => x.Length > 0)
				.ToReactiveCommand(true)
				.WithSubscribe(() =>
				{
					var t = ChapterSelector.SelectedText.Value.Value;
					if (t is { Length: > 0 }) dictionaryService.ShowDictionary(t, null, voiceDictionary);
				})
				.AddTo(_d);
			return new MenuItemSource($"選択範囲を{voiceDictionary.Name}に登録", c);
		}
	}

	/// <summary>
	/// Undo, redo, cut, copy, paste and find use WPF routed application commands, so they act on
	/// the element that has focus; only Save is this view model's own command.
	/// </summary>
	private IEnumerable<IToolBarSource> CreateEditToolBar()
	{
		yield return new ToolBarButtonSource("保存", JukeDoX4Icons.Save, "保存", Save);
		yield return new ToolBarButtonSource("元に戻す", JukeDoX4Icons.Undo, "元に戻す(Ctrl+Z)",
			ApplicationCommands.Undo);
		yield return new ToolBarButtonSource("やり直し", JukeDoX4Icons.Redo, "やり直し(Ctrl+Y)",
			ApplicationCommands.Redo);
		yield return new ToolBarButtonSource("切り取り", JukeDoX4Icons.Cut, "切り取り(Ctrl+X)",
			ApplicationCommands.Cut);
		yield return new ToolBarButtonSource("コピー", JukeDoX4Icons.Copy, "コピー(Ctrl+C)",
			ApplicationCommands.Copy);
		yield return new ToolBarButtonSource("貼り付け", JukeDoX4Icons.Paste, "貼り付け(Ctrl+V)",
			ApplicationCommands.Paste);
		yield return new ToolBarButtonSource("検索", JukeDoX4Icons.Find, "検索(Ctrl+F)",
			ApplicationCommands.Find);
	}

	/// <summary>
	/// Yields nothing when IPlayService is not registered. Otherwise splitters separate the
	/// editor-text, file and chapter playback groups.
	/// </summary>
	private IEnumerable<IToolBarSource> CreatePlayToolBar(IContainerProvider provider)
	{
		if (provider.TryResolve<IPlayService>() is { } ps)
		{
			yield return new ToolBarButtonSource("再生", JukeDoX4Icons.PlayAuto, "現在位置から再生", ps.PlayAuto);
			// Resume is wired with PlayLatestHistory's CanExecute and Execute delegates rather
			// than a command object, and unlike the neighbouring buttons it is not added to _d.
			yield return new ToolBarButtonSource("再開", JukeDoX4Icons.PLayLatestHistory, "最後の再生を再開", ps.PlayLatestHistory.CanExecute, ps.PlayLatestHistory.Execute);

			//編集中のテキストを最初から再生
			yield return new ToolBarButtonSource("先頭から", JukeDoX4Icons.PlayEditing, "編集中のテキストを再生", ps.PlayEditingText)
				.AddTo(_d);

			//カーソルから再生
			yield return new ToolBarButtonSource("カーソル", JukeDoX4Icons.PlayFromCaret, "カーソルから再生", ps.PlayAfterCaret)
				.AddTo(_d);

			//選択範囲を再生
			yield return new ToolBarButtonSource("選択", JukeDoX4Icons.PlaySelected, "選択範囲を再生", ps.PlaySelected)
				.AddTo(_d);

			//選択範囲をループ再生
			yield return new ToolBarButtonSource("選択ループ", JukeDoX4Icons.PlaySelectedLoop, "選択範囲をループ再生", ps.PlaySelectedLoop)
				.AddTo(_d);

			yield return new ToolBarSplitterSource();

			//ファイルを再生
			yield return new ToolBarButtonSource("ファイル", JukeDoX4Icons.PlayFile, "選択中のファイルを再生", ps.PlayFile)
				.AddTo(_d);

			//ファイルから再生
			yield return new ToolBarButtonSource("ファイルから", JukeDoX4Icons.PlayFilesFrom, "選択中のファイルから再生", ps.PlayFilesFrom)
				.AddTo(_d);

			//チェックファイルを再生
			yield return new ToolBarButtonSource("チェックファイル", JukeDoX4Icons.PlayCheckedFiles, "チェックを付けたファイルを再生", ps.PlayCheckedFiles)
				.AddTo(_d);

			yield return new ToolBarSplitterSource();

			//見出しを再生
			yield return new ToolBarButtonSource("見出し", JukeDoX4Icons.PlayChapters, "選択中の見出しから再生", ps.PlayChapters)
				.AddTo(_d);

			//チェック見出しを再生
			yield return new ToolBarButtonSource("チェック見出し", JukeDoX4Icons.PlayCheckedChapters, "チェックを付けた見出しを再生", ps.PlayCheckedChapters)
				.AddTo(_d);
		}
	}

	/// <summary>
	/// Yields nothing when IRecordService is not registered. Otherwise splitters separate the
	/// editor-text, file and chapter recording groups, mirroring the playback toolbar.
	/// </summary>
	private IEnumerable<IToolBarSource> CreateRecordToolBar(IContainerProvider provider)
	{
		if (provider.TryResolve<IRecordService>() is { } ps)
		{
			//編集中のテキストを最初から録音
			yield return new ToolBarButtonSource("先頭から", JukeDoX4Icons.RecordText, "編集中のテキストを録音", ps.RecordEditingText)
				.AddTo(_d);

			//カーソルから録音
			yield return new ToolBarButtonSource("カーソル", JukeDoX4Icons.RecordFromCaret, "カーソルから録音", ps.RecordTextAfterCaret)
				.AddTo(_d);

			//選択範囲を録音
			yield return new ToolBarButtonSource("選択", JukeDoX4Icons.RecordSelected, "選択範囲を録音", ps.RecordSelectedText)
				.AddTo(_d);

			yield return new ToolBarSplitterSource();

			//ファイルを録音
			yield return new ToolBarButtonSource("ファイル", JukeDoX4Icons.RecordSelectedFile, "選択中のファイルを録音", ps.RecordSelectedFile)
				.AddTo(_d);

			yield return new ToolBarSplitterSource();

			//見出しを録音
			yield return new ToolBarButtonSource("見出し", JukeDoX4Icons.RecordTextChapter, "選択中の見出しを録音", ps.RecordTextChapter)
				.AddTo(_d);

			//チェック見出しを録音
			yield return new ToolBarButtonSource("チェック見出し", JukeDoX4Icons.RecordCheckedTextChapters, "チェックを付けた見出しを録音", ps.RecordCheckedTextChapters)
				.AddTo(_d);
		}
	}
}
