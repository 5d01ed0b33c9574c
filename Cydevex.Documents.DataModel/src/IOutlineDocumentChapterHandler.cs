using Cydevex.Documents.DataModel.Chapter;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// <see cref="OutlineDocumentData"/> の章の扱いを表します。
/// </summary>
public interface IOutlineDocumentChapterHandler
{
    /// <summary>
    /// 章の内容をつないで文書全体のテキストを作ります。
    /// </summary>
    string Join(IEnumerable<TextChapter> chapters);
}

/// <summary>
/// 章の内容を順に改行(LF)でつなぎます。
/// </summary>
public sealed class OutlineDocumentChapterHandler : IOutlineDocumentChapterHandler
{
    public string Join(IEnumerable<TextChapter> chapters) => string.Join("\n", chapters.Select(x => x.ChapterContent.Value));
}
