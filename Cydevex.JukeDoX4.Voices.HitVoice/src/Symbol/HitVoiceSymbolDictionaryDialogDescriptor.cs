/*
 * Describes the HitVoice voice-symbol dictionary to the dictionary UI and runs its import flow.
 * ShowImportDialog starts an async routine and returns without waiting for it. That routine opens
 * a voice-dictionary data-store context, builds a symbol import service over that context and the
 * synthesize engine, converts the incoming entries into a preview list and shows a dialog for
 * choosing import actions. Only the chosen actions are imported, and changes are saved on the same
 * context before it is disposed.
 */
using System.Collections.Generic;

using Microsoft.Extensions.Options;

using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.EnumeratedType;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Prism.Dialogs;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.HitVoice.PInvoke;
using Cydevex.Voices.HitVoice.Settings;

using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Symbol;

public sealed class HitVoiceSymbolDictionaryDialogDescriptor : IDictionaryDescriptor
{
    private readonly IOptionsMonitor<HitVoiceSetting> _settingManager;
    private readonly Cydevex.Voices.HitVoice.HitVoiceSynthesizeSystem _synthesizeEngine;
    private readonly IDialogServiceEx _dialogServiceEx;
    private readonly IDictionaryImportDialogService _dictionaryImportDialogService;
    private readonly IServiceProvider _serviceProvider;

    public int Priority { get; } = 11;


    public HitVoiceSymbolDictionaryDialogDescriptor(IOptionsMonitor<HitVoiceSetting> settingManager, Cydevex.Voices.HitVoice.HitVoiceSynthesizeSystem synthesizeEngine, IDialogServiceEx dialogServiceEx, IDictionaryImportDialogService dictionaryImportDialogService, IServiceProvider serviceProvider)
    {
        _settingManager = settingManager;
        _synthesizeEngine = synthesizeEngine;
        _dialogServiceEx = dialogServiceEx;
        _dictionaryImportDialogService = dictionaryImportDialogService;
        _serviceProvider = serviceProvider;
    }

    public DictionaryType DictionaryType => DictionaryType.VoiceSymbol;
    /// <summary>
    /// Falls back to an empty string when the enum value has no display name, so Name is never
    /// null; Description below does the same.
    /// </summary>
    public string Name => DictionaryType.GetDisplayName() ?? "";
    public string Description => DictionaryType.GetDescription() ?? "";
    public string NavigateName => "HitVoiceSymDictionaryControl";

    public void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        // The caller gets control back at once, and the import finishes later on its own.
        ShowImportDialogAsync(entries).AsTask().FireAndForget();
    }

    private async ValueTask ShowImportDialogAsync(IReadOnlyList<IImportableDictionaryEntry> entries)
    {
        var provider = _serviceProvider.GetRequiredService<IVoiceDictionaryDataStoreProvider>();
        // The using declaration keeps this context open across every await below until the method
        // ends, so Import and SaveChanges both act on it.
        using var context = provider.Open(true);
        var db = context.Current;

        IDictionaryImportService importService = new Cydevex.Voices.HitVoice.Symbol.HitVoiceSymDictionaryImportService(db, _synthesizeEngine);

        // The converted sequence is gathered into an array here so that the dialog receives the
        // complete preview list.
        var showingEntries = await importService.Convert(entries, CancellationToken.None).ToArrayAsync();

        // 後処理を見せるダイアログを表示する
        var actions = _dictionaryImportDialogService.ShowSelectImportActionDialog(showingEntries);
        // A null result means no actions came back from the dialog, so Import and SaveChanges are
        // both skipped.
        if (actions is null) { return; }


        // 選んだ結果で改めてインポートを実行する
        await importService.Import(actions, CancellationToken.None);

        // コミットをする
        db.SaveChanges(false);
    }
}
