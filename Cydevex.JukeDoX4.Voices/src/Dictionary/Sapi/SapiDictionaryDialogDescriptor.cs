/*
 * Describes the SAPI dictionary type to the host and runs its import flow. ShowImportDialog starts
 * an asynchronous routine that opens the voice dictionary data store and converts the given
 * entries through a SAPI import service. It then shows a selection dialog and imports and saves
 * only the entries the dialog returns.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.Sapi;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Sapi;

public sealed class SapiDictionaryDialogDescriptor : IDictionaryDescriptor
{
	public int Priority { get; } = 100;

	public DictionaryType DictionaryType => DictionaryType.SAPI;

	public string Name => DictionaryType.GetDisplayName() ?? "";

	public string Description => DictionaryType.GetDescription() ?? "";

	public string NavigateName => nameof(SapiDictionaryControl);

	private readonly IDialogServiceEx _dialogServiceEx;

	private readonly IDictionaryImportDialogService _dictionaryImportDialogService;

	private readonly IServiceProvider _serviceProvider;

	public SapiDictionaryDialogDescriptor(IDialogServiceEx dialogServiceEx, IDictionaryImportDialogService dictionaryImportDialogService, IServiceProvider serviceProvider)
	{
		_dialogServiceEx = dialogServiceEx;
		_dictionaryImportDialogService = dictionaryImportDialogService;
		_serviceProvider = serviceProvider;
	}

	public void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries)
	{
		// Returns without waiting for the conversion, dialog or import to finish.
		ShowImportDialogAsync(entries).AsTask().FireAndForget();
	}

	private async ValueTask ShowImportDialogAsync(IReadOnlyList<IImportableDictionaryEntry> entries)
	{
		using IDataStoreContext context = _serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>().Open(true);
		// The context is disposed when the method ends, so this store stays usable across every
		// await below.
		IDataStore db = context.Current;
		IDictionaryImportService importService = new SapiDictionaryImportService(db);
		// The converted sequence is buffered into an array so the dialog receives the complete
		// list at once.
		IImportEntry[] importEntries = await importService.Convert(entries, CancellationToken.None).ToArrayAsync();
		IReadOnlyList<IImportEntry>? selected = _dictionaryImportDialogService.ShowSelectImportActionDialog(importEntries);
		// A null result means nothing is imported and nothing is saved.
		if (selected != null)
		{
			await importService.Import(selected, CancellationToken.None);
			db.SaveChanges(false);
		}
	}
}
