/*
 * Edits a mute-word dictionary by wrapping a DataStoreEditor around the editor context's data
 * store, seeded with the context's current word. It exposes reactive properties and commands for a
 * view to bind to. Command enablement follows the editor's CanUpsert, CanRemove and HasChange
 * streams, and export follows whether Items has any entries. Import and export go through file
 * dialogs and the JSON dictionary file. Each command and derived property is added to _d, which
 * Dispose releases once.
 */
namespace Cydevex.JukeDoX4.Voices.Dictionary.Mute;

using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows.Data;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.IO;
using Cydevex.Voices.Dictionary.Mute;
using System.Reactive.Disposables;
using Cydevex.SourceGenerators.Disposable;

[Disposable("_d")]
public sealed class MuteDictionaryControlViewModel : BindableBase, IDisposable
{
	private readonly ILogger<MuteDictionaryControlViewModel> _logger = LogManager.CreateLogger<MuteDictionaryControlViewModel>();

	private readonly JsonDictionaryFile _dictionaryFile;
    private readonly MuteDictionaryDialogDescriptor _dialogService;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly DictionaryEditorContext _dictionaryEditorContext;
    private readonly IDataStore _dataStoreContext;

	[IgnoreDataMember]
	private bool disposedValue;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public MuteDictionaryControlViewModel
	(
		JsonDictionaryFile dictionaryFile,
		MuteDictionaryDialogDescriptor dialogService,
		IDictionaryImportDialogService dictionaryImportDialogService,
		DictionaryEditorContext dictionaryEditorContext
	)
	{
		_dictionaryFile = dictionaryFile;
		_dialogService = dialogService;
		_dictionaryImportDialogService = dictionaryImportDialogService;
		_dictionaryEditorContext = dictionaryEditorContext;
		// The data store is read once here, so a later change to VoiceDictionaryDataProvider does
		// not reach this editor.
		_dataStoreContext = dictionaryEditorContext.VoiceDictionaryDataProvider.Value;

		// The entry editor starts from the word held by the context at construction time.
		var editor = new MuteEntryEditor(_dictionaryEditorContext.Word.Value);
		Editor = new DataStoreEditor<MuteEntry,MuteEntryEditor>
		(
			_dataStoreContext,
			editor
		)
		.AddTo(_d);

		// The sort is applied to the default view of Items, so a control bound directly to Items
		// shows entries ordered by Entity.Word ascending.
		CollectionViewSource.GetDefaultView(Editor.Items)
			.SortDescriptions.Add(new("Entity.Word", System.ComponentModel.ListSortDirection.Ascending));


		// The initial value comes from the current Mode, so the button has a caption before Mode
		// first changes.
		SaveButtonText = Editor.Mode
			.Select(x => x.GetDisplayName())
			.ToReadOnlyReactivePropertySlim(Editor.Mode.Value.GetDisplayName())
			.AddTo(_d);

		// ObserveElement tracks added and removed items too, and any item's Selected change
		// recomputes the flag over all items. With no items, All returns true, so the flag is
		// true.
		AllSelected = Editor.Items
			.ObserveElement((item, observer) => item.ObserveProperty(x => x.Selected).Select(_ => item).Subscribe(observer))
			.Select(_ => (from x in Editor.Items select x.Selected).All(x => x))
			.ToReadOnlyReactivePropertySlim((from x in Editor.Items select x.Selected).All(x => x))
			.AddTo(_d);

		SelectAll = new ReactiveCommand()
            .WithSubscribe(() => {
				// Acts as a toggle. With 2 of 3 items selected, all 3 become selected, and
				// pressing again clears all 3. An empty list leaves nothing to change.
				if ((from x in Editor.Items select x.Selected).All(x => x))
				{
					foreach(var d in Editor.Items)
					{
						d.Selected = false;
					}
				}
				else
				{
					foreach(var d in Editor.Items)
					{
						d.Selected = true;
					}
				}
			}, x => x.AddTo(_d))
            .AddTo(_d);

        Upsert = Editor.CanUpsert
            .ToReactiveCommand()
            .WithSubscribe(() => {
					Editor.Upsert();
				}, d => d.AddTo(_d))
            .AddTo(_d);

        Remove = Editor.CanRemove
            .ToReactiveCommand()
            .WithSubscribe(() => {
					Editor.Remove();
				}, d => d.AddTo(_d))
            .AddTo(_d);

        Undo = Editor.HasChange
            .ToReactiveCommand()
            .WithSubscribe(Editor.Undo, d => d.AddTo(_d))
            .AddTo(_d);

        Reset = Editor.HasChange
            .ToReactiveCommand()
            .WithSubscribe(Editor.Reset, d => d.AddTo(_d))
            .AddTo(_d);

        ShowImport = new ReactiveCommand()
            .WithSubscribe(OnShowImport)
            .AddTo(_d);

        // The command starts enabled and then follows Count > 0, so export is offered only while
        // there is at least one entry.
        ShowExport = Editor.Items
			.ObserveProperty(x => x.Count)
			.Select(x => x > 0)
			.ToReactiveCommand(true)
            .WithSubscribe(OnShowExport)
            .AddTo(_d);
	}
	public DataStoreEditor<MuteEntry, MuteEntryEditor> Editor { get; }

	public ReadOnlyReactivePropertySlim<string> SaveButtonText { get; }

	public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }

	public ReactiveCommand SelectAll { get; }

	public ReactiveCommand Upsert { get; }

	public ReactiveCommand Remove { get; }

	public ReactiveCommand Undo { get; }

	public ReactiveCommand Reset { get; }

	public ReactiveCommand ShowImport { get; }

	public ReactiveCommand ShowExport { get; }
	
	private async void OnShowExport()
    {
        string? path = WpfFileDialog.ShowSaveFileDialog(dialog =>
        {
            dialog.Title = "エクスポート辞書ファイル選択";
            dialog.Filter = "辞書ファイル|*.json";
            dialog.FileName = "JukeDoX4無音辞書.json";
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
        });

        // A null path means the dialog was cancelled, and nothing is written.
        if (path is not null)
        {
            // Every item's entity is exported, whether or not it is selected.
            var entries = Editor.Items
					.Select(x => x.Entity)
					.ToArray();

			await _dictionaryFile
				.WriteAsync
				(
					entries,
					path,
					CancellationToken.None
				);
        }
    }

	private async void OnShowImport()
    {
        var importableEntries = await _dictionaryImportDialogService
			.OpenDictionaryExportFile()
			.ToArrayAsync();
		// Import stops here when the chosen file yields zero entries.
		if(importableEntries is not null && importableEntries.Length <= 0)
		{
			return;
		}

		// A new import service is made on each import and bound to the same data store the editor
		// uses.
		IDictionaryImportService importService = new MuteDictionaryImportService(_dataStoreContext);
		var imports = await importService.Convert(importableEntries, CancellationToken.None)
			.ToArrayAsync();

		// The user picks what to do with the converted entries. A null result means the dialog was
		// dismissed, and nothing is imported.
		var importResult = _dictionaryImportDialogService
			.ShowSelectImportActionDialog(imports);
        if (importResult is null)
        {
           return;
        }
        await importService.Import(importResult, CancellationToken.None);
    }

	public void Dispose()
	{
		// このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
		Dispose(disposing: true);
		// After an explicit dispose, the finalizer no longer runs.
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing)
	{
		// This guard makes repeated calls no-ops, so _d is disposed at most once.
		if (disposedValue)
		{
			return;
		}

		// The disposables are released only on the explicit path. The finalizer path passes false
		// and skips them.
		if (disposing)
		{
			_d.Dispose();
		}

		disposedValue = true;
	}

	/// <summary>
	/// 終了子
	/// </summary>
	~MuteDictionaryControlViewModel()
	{
		// このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
		Dispose(disposing: false);
	}
}
