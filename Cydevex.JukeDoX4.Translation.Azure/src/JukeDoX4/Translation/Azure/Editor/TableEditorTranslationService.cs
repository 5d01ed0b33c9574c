/*
 * Exposes two translation commands for a table editor. One replaces the current cell's whole text
 * with its translation, and the other replaces only the selected text. Each command is enabled
 * while the translator reports itself available and the table text is non-empty. At run time it
 * reads the target and source languages from the current settings and writes the result back into
 * the table. Both commands are owned by a composite disposable that is released when the service
 * is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Microsoft.Extensions.Options;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.Translation;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Azure.Translation;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Translation.Azure.Editor;
[Disposable("_d")]
public sealed class TableEditorTranslationService : ITableEditorTranslationService, IDisposable
{
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public TableEditorTranslationService(ITableDocumentContext table, AzureTranslator translator, AzureTranslationLanguage language, IOptionsMonitor<AzureTranslatorSetting> setting)
    {
        TranslateCell = new ModelProcedure(
            Observables.AllTrue(
                translator.Available,
                table.Text.Select(x => x?.Length > 0)),
            async () =>
            {
                // The text is checked again at run time because it may have changed after the
                // enable check, and empty or null text skips the translator call.
                if (table.Text.Value?.Length > 0)
                {
                    // CurrentValue is read on every run, so setting changes take effect without
                    // rebuilding the service.
                    var text = await translator.Translate(table.Text.Value, setting.CurrentValue.TranslateTo, setting.CurrentValue.TranslateFrom, CancellationToken.None);
                    table.UpdateText(text);
                }
            })
            .AddTo(_d);

        TranslateText = new ModelProcedure(
            Observables.AllTrue(
                translator.Available,
                table.Text.Select(x => x?.Length > 0)),
            async () =>
            {
                // Enabling follows the whole cell text rather than the selection, so the selection
                // is checked here, and with no selected text the command does nothing.
                if (table.SelectedText.Value.Value?.Length > 0)
                {
                    var text = await translator.Translate(table.SelectedText.Value.Value, setting.CurrentValue.TranslateTo, setting.CurrentValue.TranslateFrom, CancellationToken.None);
                    table.UpdateSelectedText(text);
                }
            })
            .AddTo(_d);
    }

    public ModelProcedure TranslateCell { get; set; }

    public ModelProcedure TranslateText { get; set; }

    #region IDisposable Support

    [IgnoreDataMember]
    private bool disposedValue;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposedValue makes repeated calls no-ops, and the finalizer passes false, so the commands
    /// in _d are released only through Dispose.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }
    ~TableEditorTranslationService()
        => Dispose(false);


    #endregion
}
