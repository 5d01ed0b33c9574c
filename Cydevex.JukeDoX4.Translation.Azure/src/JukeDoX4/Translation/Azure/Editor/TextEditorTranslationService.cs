/*
 * Provides one command that translates the text document's selection and writes the translation
 * back in its place. The command is enabled while the translator is available and the selection is
 * non-empty. Its subscription is released when the service is disposed.
 */
using Reactive.Bindings.Extensions;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;
using Cydevex.JukeDoX.Translation;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Microsoft.Extensions.Options;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Translators.Azure.Settings;
using System.Reactive.Disposables;

namespace Cydevex.JukeDoX4.Translation.Azure.Editor;
[Disposable("_d")]
public sealed class TextEditorTranslationService : ITextEditorTranslationService, IDisposable
{
    /// <summary>
    /// Owns the command so that disposing the service also disposes it.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public TextEditorTranslationService(ITextDocumentContext text, AzureTranslator translator, AzureTranslationLanguage language, IOptionsMonitor<AzureTranslatorSetting> setting)
    {
        Translate = new ModelProcedure(
            Observables.AllTrue(
                translator.Available,
                text.SelectedText.Select(x => x.Length > 0)),
            async () =>
            {
                // The selection is checked again at run time because it may change after enabling,
                // and an empty or null selection skips the translator call.
                if (text.SelectedText.Value.Value?.Length > 0)
                {
                    // Target and source languages come from the current settings on every run, and
                    // CancellationToken.None means a started translation is not cancelled from
                    // here.
                    var result = await translator.Translate(text.SelectedText.Value.Value, setting.CurrentValue.TranslateTo, setting.CurrentValue.TranslateFrom, CancellationToken.None);
                    text.UpdateSelectedText(result);
                }
            })
            .AddTo(_d);
    }

    public ModelProcedure Translate { get; set; }

    #region IDisposable Support

    [IgnoreDataMember]
    private bool disposedValue;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposedValue makes repeated calls no-ops, and the finalizer passes false, so _d is disposed
    /// only through Dispose.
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
    ~TextEditorTranslationService()
        => Dispose(false);
    #endregion
}
