/*
 * Command item for importing the currently selected rubies into one dictionary. Text shows the
 * descriptor's name, or an empty string when it is null. Import gathers the rubies whose Selected
 * is true, wraps each as an importable entry and hands the array to that descriptor's import
 * dialog.
 */
using System.Collections.Generic;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

[Disposable("_d")]
public sealed partial class ImportCommandViewModel
{
    private readonly IDictionaryService _dictionaryService;
    private readonly IDictionaryDescriptor _voiceDictionaryDialogDescriptor;
    private readonly IReadOnlyList<RubyViewModel> _rubies;

    public ImportCommandViewModel(
        IDictionaryService dictionaryService,
        IDictionaryDescriptor voiceDictionaryDialogDescriptor,
        IReadOnlyList<RubyViewModel> rubies)
    {
        _dictionaryService = dictionaryService;
        _voiceDictionaryDialogDescriptor = voiceDictionaryDialogDescriptor;
        _rubies = rubies;
        Text = voiceDictionaryDialogDescriptor.Name ?? "";

        Import = new ReactiveCommand()
            .WithSubscribe(OnImport)
            .AddTo(_d);
    }

    public string Text { get; }
    public ReactiveCommand Import { get; }

    private void OnImport()
    {
        // Selection is read when the command runs, not at construction, so the latest checks are
        // used; with nothing selected an empty array is passed on.
        RubyImportableDictionaryEntry[] dictionaryEntries = _rubies.Where(x => x.Selected.Value)
            .Select(x => new RubyImportableDictionaryEntry(x.Ruby))
            .ToArray();

        _voiceDictionaryDialogDescriptor.ShowImportDialog(dictionaryEntries);
    }
}
