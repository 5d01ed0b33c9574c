/*
 * Command item that sends a single ruby to one chosen dictionary: Text is the dictionary's name,
 * or empty when that is null, and Import opens the dictionary through the dictionary service with
 * the ruby's base text and its ruby content.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Documents.DocumentRuby;

[Disposable("_d")]
public sealed partial class RubyImportCommandViewModel
{
    private readonly IDictionaryService _dictionaryService;
    private readonly IDictionaryDescriptor _dictionaryDescriptor;
    private readonly IRuby _rubies;

    public RubyImportCommandViewModel(
        IDictionaryService dictionaryService,
        IDictionaryDescriptor dictionaryDescriptor,
        IRuby rubies)
    {
        _dictionaryService = dictionaryService;
        _dictionaryDescriptor = dictionaryDescriptor;
        _rubies = rubies;
        Text = dictionaryDescriptor.Name ?? "";

        Import = new ReactiveCommand()
            .WithSubscribe(OnImport)
            .AddTo(_d);
    }

    public string Text { get; }
    public ReactiveCommand Import { get; }

    private void OnImport()
    {
        // Passes one ruby straight to ShowDictionary instead of building importable entries for an
        // import dialog.
        _dictionaryService.ShowDictionary(_rubies.RubyBase, _rubies.RubyContent, _dictionaryDescriptor);
    }
}
