/*
 * Follows the file list's selection to expose its document and a chapter within it. Every new
 * document resets the chapter to a default, which SelectChapter can then override.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.Editor;
using Chapter = Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Reactive;
using Cydevex.SourceGenerators.Disposable;

using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX.FileList;

[Disposable("_d")]
public sealed partial class DocumentSelector : IDocumentContext
{
    public DocumentSelector(FileListSelector fileListSelector)
    {
        // Each selection maps to that item's Data stream, or to a single null when nothing is
        // selected. Switch keeps only the latest stream, so emissions from a previously selected
        // item are dropped.
        SelectedDocument = fileListSelector.Selected.Select(x => x != null ? x.Data : Observable.Return<IDocumentData?>(null))
            .Switch()
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        // The initial value is computed from the current document, so the chapter is valid before
        // any emission arrives.
        SelectedChapter = SelectedDocument.Select(GetDefaultChapter).ToReactivePropertySlim(GetDefaultChapter(SelectedDocument.Value)).AddTo(_d);
    }

    public IReadOnlyReactiveProperty<IDocumentData?> SelectedDocument { get; }
    public IReactiveProperty<Chapter.IChapterLike?> SelectedChapter { get; }

    public void SelectChapter(Chapter.IChapterLike? chapter)
    {
        if (chapter == null)
        {
            // A null request picks AllChapter when it is non-null, otherwise the first chapter.
            SelectedChapter.Value = SelectedDocument.Value?.AllChapter ??
                SelectedDocument.Value?.Chapters.FirstOrDefault();
        }
        else SelectedChapter.Value = chapter;
    }

    private static Chapter.IChapterLike? GetDefaultChapter(IDocumentData? document)
    {
        if (document == null) return null;

        // A document without an all-chapter and with no chapters yields null.
        return document.HasAllChapter ? document.AllChapter : document.Chapters.FirstOrDefault();
    }
}
