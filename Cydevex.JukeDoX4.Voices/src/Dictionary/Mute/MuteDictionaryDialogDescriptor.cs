/*
 * Describes the mute dictionary to the host through its type, display texts, navigation target and
 * a priority of 1000, and runs its import flow. Import converts raw entries with a mute-specific
 * import service bound to an open data store context. The user then confirms the entries in the
 * selection dialog, after which they are imported and saved. A cancel leaves the store unchanged.
 */
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Cydevex.Extensions.DataStore;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Mute;

public sealed class MuteDictionaryDialogDescriptor : IDictionaryDescriptor
{
    private readonly IDialogServiceEx _dialogServiceEx;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly IServiceProvider _serviceProvider;


    public int Priority { get; } = 1000;

    //　コンストラクター
    public MuteDictionaryDialogDescriptor
    (
        IDialogServiceEx dialogServiceEx,
        IDictionaryImportDialogService dictionaryImportDialogService,
        IServiceProvider serviceProvider
    )
    {
        _dialogServiceEx = dialogServiceEx;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _serviceProvider = serviceProvider;
    }

    public DictionaryType DictionaryType => DictionaryType.MUTE;


    /// <summary>
    /// Fall back to an empty string when the enum gives no display name or description.
    /// </summary>
    public string Name => DictionaryType.GetDisplayName() ?? "";
    public string Description => DictionaryType.GetDescription() ?? "";

    public string NavigateName => nameof(MuteDictionaryControl);

    public void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // Starts the import without awaiting it, so this returns before the dialog is shown or any
        // data is written.
        ShowImportDialogAsync(entries).AsTask().FireAndForget();
    }

    private async ValueTask ShowImportDialogAsync(IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // The provider is resolved on each call from the service provider rather than injected.
        var dictionaryDataStoreProvider = _serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>();

        // The context stays open until the method ends, covering conversion, the dialog and the
        // save.
        using var context = dictionaryDataStoreProvider.Open(true);

        var db = context.Current;

        // インポート
        IDictionaryImportService importService = new MuteDictionaryImportService(db);

        // The converted entries are collected into an array because the dialog takes a read-only
        // list, not a stream.
        var application = await importService.Convert(entries, CancellationToken.None).ToArrayAsync();
        var selected = _dictionaryImportDialogService.ShowSelectImportActionDialog(application);

        if (selected is not null)
        {
            // Runs only after OK. The save follows the import, so nothing is written until the
            // import has completed.
            await importService.Import(selected, CancellationToken.None);

            // 保存
            db.SaveChanges(false);
        }
    }
}
