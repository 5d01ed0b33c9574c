/*
 * Builds an outline document with two ruby entries and a view model over it, and replaces the
 * dictionary and the service with fakes that record what is imported or shown. Checks that the
 * entries are listed in order, that only selected entries go to the chosen dictionary, that
 * select-all updates AllSelected, and that an entry's own command shows that entry in the
 * dictionary.
 */
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.Dictionary;
using Cydevex.JukeDoX4.Documents.DocumentRuby;
using Cydevex.Voices.Dictionary.Import;
using Reactive.Bindings;

namespace JukeDoX4.Tests.FileList;

public sealed class DocumentRubyTests
{
    [Fact]
    public void A_documents_ruby_is_listed_and_the_selected_entries_go_to_the_chosen_dictionary()
    {
        // The fourth argument, the ruby list, is what the view model lists; the chapter text is
        // not used by these assertions.
        using var document = new OutlineDocumentData(new DocumentOrigin("/books/a.docx"), [new TextChapterSource("漢字と仮名", 1, "One")], [],
            [new SimpleRuby("漢字", "かんじ"), new SimpleRuby("仮名", "かな")], null);
        var dictionary = new Dictionary("ユーザー辞書");
        var service = new DictionaryService(dictionary);

        using var viewModel = new DocumentRubyControlViewModel(document, service);

        Assert.Equal(["漢字", "仮名"], viewModel.Rubies.Select(x => x.Ruby.RubyBase));
        // The view model offers one import command for each descriptor that the service lists, and
        // here there is exactly one.
        Assert.Equal("ユーザー辞書", Assert.Single(viewModel.ImportCommands).Text);
        Assert.False(viewModel.AllSelected.Value);

        // Only the second entry is selected, so the import must pass that entry alone.
        viewModel.Rubies[1].Selected.Value = true;
        viewModel.ImportCommands[0].Import.Execute();
        var entry = Assert.Single(dictionary.Imported);
        Assert.Equal("仮名", entry.ToIntermediate()["Word"]);
        Assert.Equal("かな", entry.ToIntermediate()["Reading"]);

        viewModel.SelectAll.Execute();
        Assert.True(viewModel.AllSelected.Value);

        // An entry's own command shows the dictionary for that word instead of importing it, which
        // the fake service records.
        viewModel.Rubies[0].ImportCommands[0].Import.Execute();
        Assert.Equal(("漢字", "かんじ", dictionary), service.Shown);
    }

    private sealed class Dictionary(string name) : IDictionaryDescriptor
    {
        public string Name { get; } = name;

        public int Priority => 0;

        public DictionaryType DictionaryType => DictionaryType.Sapi;

        public string Description => "";

        public string NavigateName => "";

        public List<IImportableDictionaryEntry> Imported { get; } = [];

        /// <summary>
        /// Recording the entries in place of opening a dialog lets the test read exactly what was
        /// imported.
        /// </summary>
        public void ShowImportDialog(IReadOnlyList<IImportableDictionaryEntry> entries) => Imported.AddRange(entries);
    }

    private sealed class DictionaryService(IDictionaryDescriptor descriptor) : IDictionaryService
    {
        public IReadOnlyReactiveProperty<IDictionaryDescriptor[]> DictionaryDescriptors { get; } = new ReactivePropertySlim<IDictionaryDescriptor[]>([descriptor]);

        public (string?, string?, IDictionaryDescriptor?) Shown { get; private set; }

        public void ShowDictionary(string? word, string? reading, IDictionaryDescriptor? descriptor) => Shown = (word, reading, descriptor);

        /// <summary>
        /// Throwing here makes any use of this overload fail the test.
        /// </summary>
        public void ShowDictionary(DictionaryType dictionaryType) => throw new NotSupportedException();
    }
}
