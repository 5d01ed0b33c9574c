/*
 * Describes the FineSpeech voice dictionary to the host: its dictionary type, a display name and
 * description looked up for that enum value, and the name of the view to navigate to. Importing
 * runs in the background. ShowImportDialog starts an async routine without awaiting it. That
 * routine opens the voice dictionary data store, converts the incoming entries, lets the user
 * choose import actions in a dialog, and then imports and saves only what was chosen.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed class FineSpeechDictionaryDialogDescriptor : IDictionaryDescriptor
{
    private readonly IOptionsMonitor<FsSetting> _settingManager;
    private readonly IDialogServiceEx _dialogServiceEx;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly IServiceProvider _serviceProvider;

    public FineSpeechDictionaryDialogDescriptor(
        IOptionsMonitor<FsSetting> settingManager,
        IDialogServiceEx dialogServiceEx,
        IDictionaryImportDialogService dictionaryImportDialogService,
        IServiceProvider serviceProvider)
    {
        _settingManager = settingManager;
        _dialogServiceEx = dialogServiceEx;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _serviceProvider = serviceProvider;
    }

    public DictionaryType DictionaryType => DictionaryType.FineSpeech;

    /// <summary>
    /// Has no setter and no initializer, so it stays 0 for every instance.
    /// </summary>
    public int Priority { get; }

    /// <summary>
    /// Falls back to an empty string when no display name is found, so Name is never null.
    /// </summary>
    public string Name => EnumDisplayName.GetDisplayName(DictionaryType) ?? "";

    public string Description => EnumDescription.GetDescription(DictionaryType) ?? "";

    public string NavigateName => "FsVoiceDictionaryControl";

    /// <summary>
    /// Returns at once and hands the async work to FireAndForget, so callers cannot await the
    /// import or see when it finishes.
    /// </summary>
    public void ShowImportDialog(System.Collections.Generic.IReadOnlyList<IImportableDictionaryEntry> entries)
        => ShowImportDialogAsync(entries).AsTask().FireAndForget();

    private async System.Threading.Tasks.ValueTask ShowImportDialogAsync(
        System.Collections.Generic.IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // The data-store provider is resolved from the service provider on each call instead of
        // being injected.
        var provider = _serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>();
        // The context is disposed only when the method ends, so the data store stays open across
        // the conversion, the dialog, the import and the save.
        using var context = provider.Open(true);
        var dataStore = context.Current;

        IDictionaryImportService importService = new VoiceDictionaryImportService(dataStore);

        // Every entry is converted and buffered into an array before the dialog opens, because the
        // dialog receives the whole converted set.
        var values = await importService
            .Convert(entries, System.Threading.CancellationToken.None)
            .ToArrayAsync();

        var importTargets = _dictionaryImportDialogService.ShowSelectImportActionDialog(values);

        // A null result from the dialog leaves the store untouched, and nothing is imported or
        // saved.
        if (importTargets != null)
        {
            await importService.Import(importTargets, System.Threading.CancellationToken.None);
            dataStore.SaveChanges(false);
        }
    }
}
