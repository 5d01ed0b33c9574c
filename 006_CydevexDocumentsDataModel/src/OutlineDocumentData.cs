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
        AllChapter = new TextChapter(this, _chapterHandler.Join(Chapters), isAll: true).AddTo(_d);

        // Each chapter change rebuilds the whole text from the chapters in their current order.
        Chapters.Select(x => x.ChapterContent.Skip(1)).Merge()
            .Subscribe(_ => All.Value = _chapterHandler.Join(Chapters))
            .AddTo(_d);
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
}
