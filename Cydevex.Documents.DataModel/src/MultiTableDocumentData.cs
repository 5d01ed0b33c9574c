/*
 * Holds several tables, each wrapped as a TableChapter, and tracks their edits through the base
 * change tracking. A cell, row, column or name change in any table calls OnChanged. The text
 * compared is each table's ToString, joined with LF.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;

using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// 表を複数持つ文書です (Excel など)。
/// </summary>
public sealed class MultiTableDocumentData : DocumentDataBase, IDocumentData
{
    public MultiTableDocumentData(DocumentOrigin documentOrigin, IEnumerable<ObservableTable> tables, IEnumerable<IMetadata> metadata, IEnumerable<IRuby> rubies)
        : base(documentOrigin, metadata, rubies)
    {
        TableChapters = new ObservableCollection<TableChapter>(tables.Select(x => new TableChapter(this, x).AddTo(_d)));

        // The merge covers the tables present at construction. A TableChapter added to
        // TableChapters later is not observed here.
        TableChapters.Select(x => ObserveTable(x.Table)).Merge().Subscribe(_ => OnChanged()).AddTo(_d);
        // Runs last, so the snapshot is taken from the tables as loaded.
        Saved();
    }

    public ObservableCollection<TableChapter> TableChapters { get; }

    public bool HasOnlyOneChapter => TableChapters.Count == 1;
    public bool HasAllChapter => false;
    public IChapterLike? OnlyChapter => HasOnlyOneChapter ? TableChapters[0] : null;
    public IChapterLike? AllChapter => null;
    IReadOnlyList<IChapterLike> IDocumentData.Chapters => TableChapters;

    protected override string GetText() => string.Join("\n", TableChapters.Select(x => x.Table.ToString()));
}
