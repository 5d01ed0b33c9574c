/*
 * Describes the HitVoice dictionary to the host through a fixed priority, enum-derived name and
 * description, and a navigation target. It also runs that dictionary's import flow.
 * ShowImportDialog starts the flow without waiting for it. The flow opens the voice dictionary
 * data store, converts the incoming entries, lets the user pick what to import, imports the chosen
 * entries and saves.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Dictionary;

public sealed class HitVoiceDictionaryDialogDescriptor : IDictionaryDescriptor
{
    private readonly IOptionsMonitor<HitVoiceSetting> _settingManager;
    private readonly IDialogServiceEx _dialogServiceEx;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly IServiceProvider _serviceProvider;

    public int Priority { get; } = 10;

    public HitVoiceDictionaryDialogDescriptor(
        IOptionsMonitor<HitVoiceSetting> settingManager, 
        IDialogServiceEx dialogServiceEx, 
        IDictionaryImportDialogService dictionaryImportDialogService,
        IServiceProvider serviceProvider)
    {
        _settingManager = settingManager;
        _dialogServiceEx = dialogServiceEx;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _serviceProvider = serviceProvider;
    }

    public DictionaryType DictionaryType => DictionaryType.HitVoice;

    /// <summary>
    /// Falls back to an empty string when the enum value has no display name, so Name is never
    /// null; Description does the same.
    /// </summary>
    public string Name => DictionaryType.GetDisplayName() ?? "";

    public string Description => DictionaryType.GetDescription() ?? "";

    public string NavigateName => "HitVoiceDictionaryControl";

    public void ShowImportDialog(
        IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // Returns at once, and the caller never observes whether the dialog or the import
        // succeeded.
        ShowImportDialogAsync(entries).AsTask().FireAndForget();
    }

    private async ValueTask ShowImportDialogAsync(
        IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        var dataStoreProvider = _serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>();
        // The context lives until the method returns, so it covers conversion, import and the
        // final save.
        using var dataStoreContext = dataStoreProvider.Open(true);
        var db = dataStoreContext.Current;
        IDictionaryImportService importService = new
            HitVoiceDictionaryImportService(db);
        // All entries are converted before the dialog opens, so the dialog receives one complete
        // array.
        var importEntries = await importService.Convert(entries, CancellationToken.None)
            .ToArrayAsync();

        var selectedEntries = _dictionaryImportDialogService.ShowSelectImportActionDialog(importEntries);
        // A null result means no selection was confirmed, so nothing is imported or saved.
        if (selectedEntries is null) return;

        await importService.Import(selectedEntries, CancellationToken.None);
        // Changes reach the store only after Import has finished.
        db.SaveChanges(false);
    }
}
