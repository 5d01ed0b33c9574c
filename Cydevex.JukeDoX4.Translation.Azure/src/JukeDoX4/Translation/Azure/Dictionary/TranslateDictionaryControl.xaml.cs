/*
 * Holds the code-behind for the Azure translation dictionary editor control and a view model that
 * ties a data-store editor of translation entries to reactive properties and commands. The view
 * model reads the data store, word and reading from the editor context. It builds the editor and
 * file I/O helper on that store and exposes commands for selection, editing and file exchange.
 * Every subscription and command is added to one composite disposable, so disposing the view model
 * releases them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Dictionary;


namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary;

/// <summary>
/// TranslateDictionaryControl.xaml の相互作用ロジック
/// </summary>
public partial class TranslateDictionaryControl : UserControl
{
	public TranslateDictionaryControl()
	{
		InitializeComponent();
	}
}

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class TranslateDictionaryControlViewModel : IDisposable
{
	private readonly DictionaryEditorContext _dictionaryEditorContext;
	private readonly IDataStore _dataStore;

	public TranslateDictionaryControlViewModel(
		AzureTranslationLanguage translator,
		AzureTranslationFileDialog dialog,
		ITranslationDictionaryDataStoreProvider dataStoreProvider,
		DictionaryEditorContext dictionaryEditorContext
	)
	{
		// The store is taken once here, and both the I/O helper and the editor share it, so
		// changes to the provider's value later are not followed.
		_dataStore = dictionaryEditorContext.TranslationDictionaryDataProvider.Value;
		_dictionaryEditorContext = dictionaryEditorContext;
		Translator = translator;
		// KnownLanguageTags.All is placed first in the list. The seed value is built from the
		// current language list so bindings have items before the first change arrives.
		TranslateLanguages = Translator.TranslateToLanguages.Select(x => x.StartWith(KnownLanguageTags.All).ToArray()).ToReadOnlyReactivePropertySlim(
			Translator.TranslateToLanguages.Value.StartWith(KnownLanguageTags.All).ToArray()
		).AddTo(_d);

		DictionaryIo = new AzureTranslationDictionaryIo(_dataStore);

		var word = _dictionaryEditorContext.Word.Value;
		var reading = dictionaryEditorContext.Reading.Value;
		// The new-entry editor starts from the context's word and reading, with
		// KnownLanguageTags.All and English as its two language arguments.
		var e = new AzureTranslationEntryEditor(word, reading, KnownLanguageTags.All, KnownLanguageTags.English);
		Editor = new DataStoreEditor<Cydevex.Translators.Dictionary.AzureTranslationEntry, AzureTranslationEntryEditor>(_dataStore,
			e).AddTo(_d);

		// Sorts the default view that the ListView shows, ascending by source word.
		CollectionViewSource.GetDefaultView(Editor.Items).SortDescriptions.Add(
			new SortDescription("Entity." + nameof(AzureTranslationEntry.TranslateFrom), ListSortDirection.Ascending)
		);

		// The seed is taken from the current mode so the button has text before the mode first
		// changes.
		SaveButtonText = Editor.Mode.Select(x => x.GetDisplayName()).ToReadOnlyReactivePropertySlim(
			Editor.Mode.Value.GetDisplayName()
		).AddTo(_d);

		// Each item's Selected is watched, and passing true emits its current value at once. Any
		// change re-runs All over every item. With no items, All gives true.
		AllSelected = NotifyCollectionChangedHelper.ObserveElement<SelectableItem<AzureTranslationEntry>>(Editor.Items, (item, observer) =>
			item.ObserveProperty(x => x.Selected, true).Select(_ => item).Subscribe(observer)
		).Select(_ =>
		{
			return Editor.Items.All(x => x.Selected);
		}).ToReadOnlyReactivePropertySlim(Editor.Items.All(x => x.Selected)).AddTo(_d);

		SelectAll = new ReactiveCommand()
			.WithSubscribe(() =>
			{
				// Works as a toggle: if every item is selected, all are cleared; otherwise all are
				// selected. For example, with two of three items selected, all three end up
				// selected.
				if (Editor.Items.All(x => x.Selected))
				{
					foreach (var entry in Editor.Items)
					{
						entry.Selected = false;
					}

					return;
				}

				foreach (var entry in Editor.Items)
				{
					entry.Selected = true;
				}
			}, x => x.AddTo(_d)).AddTo(_d);

		// These commands are enabled only while the matching editor observable is true.
		Upsert = Editor.CanUpsert.ToReactiveCommand(true).WithSubscribe(() => Editor.Upsert(), d => d.AddTo(_d)).AddTo(_d);
		Remove = Editor.CanRemove.ToReactiveCommand(true).WithSubscribe(() => Editor.Remove(), d => d.AddTo(_d)).AddTo(_d);
		Undo = Editor.HasChange.ToReactiveCommand().WithSubscribe(() => Editor.Undo(), d => d.AddTo(_d)).AddTo(_d);
		Reset = Editor.HasChange.ToReactiveCommand().WithSubscribe(() => Editor.Reset(), d => d.AddTo(_d)).AddTo(_d);

		BatchTemplate = new ReactiveCommand().WithSubscribe(() =>
		{
			// A null outcome means the dialog gave no file, and nothing is written.
			var outcome = dialog.SaveTemplateFile();
			if (outcome is not null)
			{
				DictionaryIo.WriteTemplate(outcome.FilePath, outcome.Languages);
			}
		}).AddTo(_d);

		Import = new ReactiveCommand().WithSubscribe(() =>
		{
			// The property pattern matches only a non-null result, so an empty dialog result skips
			// the import.
			if (dialog.OpenImportFile() is { } file)
			{
				DictionaryIo.Import(file);
			}
		}).AddTo(_d);

		Export = new ReactiveCommand().WithSubscribe(() =>
		{
			if (dialog.SaveExportFile() is { } file)
			{
				DictionaryIo.Export(file);
			}
		}).AddTo(_d);
	}

	/// <summary>
	/// Keeps the disposable container out of data-contract serialization.
	/// </summary>
	[IgnoreDataMember]
	private readonly CompositeDisposable _d = new CompositeDisposable();

	public AzureTranslationDictionaryIo DictionaryIo { get; set; }

	AzureTranslationLanguage Translator { get; }


	public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> TranslateLanguages { get; }

	public DataStoreEditor<AzureTranslationEntry, AzureTranslationEntryEditor> Editor { get; }
	public ReadOnlyReactivePropertySlim<string> SaveButtonText { get; }
	public ReadOnlyReactivePropertySlim<bool> AllSelected { get; }
	public ReactiveCommand SelectAll { get; }

	public ReactiveCommand Undo { get; }
	public ReactiveCommand Reset { get; }
	public ReactiveCommand Upsert { get; }
	public ReactiveCommand Remove { get; }

	public ReactiveCommand BatchTemplate { get; }
	public ReactiveCommand Import { get; }
	public ReactiveCommand Export { get; }
}
