/*
 * Keeps a text document without chapters as one TextChapter that is marked as the whole text, with
 * no metadata or rubies. Content is that chapter's reactive text, and each change to it calls
 * OnChanged to compare it against the saved lines.
 */
using System.Text;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// 章のないテキスト文書です。文書全体を一つの章 <see cref="AllChapter"/> で表します。
/// </summary>
public sealed class PlainTextDocumentData : DocumentDataBase, IDocumentData
{
    public PlainTextDocumentData(DocumentOrigin documentOrigin, string content, Encoding? encoding = null)
        : base(documentOrigin, [], [])
    {
        Encoding = encoding;
        AllChapter = new TextChapter(this, content, isAll: true).AddTo(_d);
        // Subscribing emits the current value at once, so OnChanged runs before Saved. Saved then
        // resets Modified to false.
        Content.Subscribe(_ => OnChanged()).AddTo(_d);
        Saved();
    }

    /// <summary>
    /// 読み込んだときの文字コードを取得します。保存にも使われます。
    /// </summary>
    public Encoding? Encoding { get; }

    /// <summary>
    /// テキストを取得します。<see cref="AllChapter"/> の内容と同じものです。
    /// </summary>
    public ReactivePropertySlim<string> Content => AllChapter.ChapterContent;

    public TextChapter AllChapter { get; }

    /// <summary>
    /// Stays empty. The whole text lives only in AllChapter.
    /// </summary>
    public IReadOnlyList<IChapterLike> Chapters { get; } = [];
    public bool HasOnlyOneChapter => false;
    public bool HasAllChapter => true;
    public IChapterLike? OnlyChapter => null;
    IChapterLike? IDocumentData.AllChapter => AllChapter;

    protected override string GetText() => Content.Value;
}
