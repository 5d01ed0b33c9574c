/*
 * Wraps one table, such as a CSV sheet, as the document's only chapter. The table's change events
 * call OnChanged, and the text compared with the saved snapshot is the table's ToString.
 */
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// 表を一つだけ持つ文書です (CSV など)。
/// </summary>
public sealed class SingleTableDocumentData : DocumentDataBase, IDocumentData
{
    public SingleTableDocumentData(DocumentOrigin documentOrigin, ObservableTable table, bool firstLineAsHeader)
        : base(documentOrigin, [], [])
    {
        Table = table;
        FirstLineAsHeader = firstLineAsHeader;
        Chapter = new TableChapter(this, table).AddTo(_d);
        // Chapters and OnlyChapter both expose this same TableChapter, so the document always
        // reports exactly one chapter.
        Chapters = [Chapter];

        ObserveTable(table).Subscribe(_ => OnChanged()).AddTo(_d);
        // Called last, so InitialData is taken from the loaded table.
        Saved();
    }

    public ObservableTable Table { get; }

    /// <summary>
    /// 最初の行を見出しとして扱うかどうかを取得します。
    /// </summary>
    public bool FirstLineAsHeader { get; }

    public TableChapter Chapter { get; }

    public IReadOnlyList<IChapterLike> Chapters { get; }
    public bool HasOnlyOneChapter => true;
    public bool HasAllChapter => false;
    public IChapterLike? OnlyChapter => Chapter;
    public IChapterLike? AllChapter => null;

    protected override string GetText() => Table.ToString();
}
