using System.Collections.ObjectModel;
using System.Reactive.Linq;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// 見出しで章に分かれたテキスト文書です。
/// </summary>
/// <remarks>
/// 文書全体のテキスト <see cref="All"/> は章の内容から作られ、章の内容が変わるたびに作り直されます。
/// </remarks>
public sealed class OutlineDocumentData : DocumentDataBase, IDocumentData
{
    private readonly IOutlineDocumentChapterHandler _chapterHandler;

    /// <summary>
    /// The whole text as last built from the chapters.
    /// </summary>
    private string _joined;

    public OutlineDocumentData(
        DocumentOrigin documentOrigin,
        IEnumerable<TextChapterSource> chapters,
        IEnumerable<IMetadata> metadata,
        IEnumerable<IRuby> rubies,
        IOutlineDocumentChapterHandler? chapterHandler)
        : base(documentOrigin, metadata, rubies)
    {
        _chapterHandler = chapterHandler ?? new OutlineDocumentChapterHandler();
        Chapters = new ObservableCollection<TextChapter>(chapters.Select(x => new TextChapter(this, x.Content ?? "", x.Level, x.Name, x.IsOnly, x.IsAll, x.ChapterNameIsInContent).AddTo(_d)));
        AllChapter = new TextChapter(this, _joined = _chapterHandler.Join(Chapters), isAll: true).AddTo(_d);

        // Each chapter change rebuilds the whole text from the chapters in their current order.
        Chapters.Select(x => x.ChapterContent.Skip(1)).Merge()
            .Subscribe(_ => All.Value = _joined = _chapterHandler.Join(Chapters))
            .AddTo(_d);
        // An edit of the whole text goes back into the chapters, which are what is saved.
        All.Skip(1).Where(x => x != _joined).Subscribe(CopyToChapters).AddTo(_d);
        All.Subscribe(_ => OnChanged()).AddTo(_d);
        Saved();
    }

    public ObservableCollection<TextChapter> Chapters { get; }

    /// <summary>
    /// 文書全体のテキストを取得します。<see cref="AllChapter"/> の内容と同じものです。
    /// </summary>
    public ReactivePropertySlim<string> All => AllChapter.ChapterContent;

    public TextChapter AllChapter { get; }

    public bool HasOnlyOneChapter => Chapters.Count == 1;
    public bool HasAllChapter => true;
    public IChapterLike? OnlyChapter => HasOnlyOneChapter ? Chapters[0] : null;
    IReadOnlyList<IChapterLike> IDocumentData.Chapters => Chapters;
    IChapterLike? IDocumentData.AllChapter => AllChapter;

    protected override string GetText() => All.Value;

    /// <summary>
    /// The changed range of the whole text goes to the chapter it starts in; the other chapters it
    /// reaches give their text to that chapter and are left empty.
    /// </summary>
    private void CopyToChapters(string text)
    {
        var old = _joined;
        var prefix = 0;
        while (prefix < old.Length && prefix < text.Length && old[prefix] == text[prefix]) prefix++;
        var suffix = 0;
        while (suffix < old.Length - prefix && suffix < text.Length - prefix && old[^(suffix + 1)] == text[^(suffix + 1)]) suffix++;

        var spans = new List<(TextChapter Chapter, int Start, int End)>();
        foreach (var chapter in Chapters)
        {
            var start = old.IndexOf(chapter.ChapterContent.Value, spans.Count > 0 ? spans[^1].End : 0, StringComparison.Ordinal);
            spans.Add((chapter, start, start + chapter.ChapterContent.Value.Length));
        }

        var touched = spans.Where(x => x.End >= prefix && x.Start <= old.Length - suffix).ToArray();
        if (touched.Length == 0) return;
        var (first, last) = (touched[0], touched[^1]);
        var content = old[first.Start..Math.Max(prefix, first.Start)] + text[prefix..^suffix] + old[Math.Min(old.Length - suffix, last.End)..last.End];
        foreach (var (chapter, _, _) in touched.Skip(1)) chapter.ChapterContent.Value = "";
        first.Chapter.ChapterContent.Value = content;
    }
}
