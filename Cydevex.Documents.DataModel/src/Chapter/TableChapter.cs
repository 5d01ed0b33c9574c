/*
 * Presents an ObservableTable as a document chapter: its Name is kept in sync with the table's
 * Name in both directions, and both reactive properties are collected in _d so that they are
 * disposed together.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions.Collections.Table;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Documents.DataModel.Chapter;

[Disposable("_d")]
public sealed partial class TableChapter : IChapterLike
{
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public TableChapter(IDocumentData documentData, ObservableTable table)
    {
        Document = documentData;
        Table = table;
        // AddTo puts the synchronized property into _d, so disposing _d also ends its subscription
        // to the table.
        Name = table.ToReactivePropertySlimAsSynchronized(x => x.Name).AddTo(_d);
        Selected = new ReactivePropertySlim<bool>().AddTo(_d);
    }
    public ObservableTable Table { get; }
    public ChapterType Type { get; } = ChapterType.Table;
    public IDocumentData Document { get; }
    public ReactivePropertySlim<string> Name { get; }
    public ReactivePropertySlim<bool> Selected { get; }
}
