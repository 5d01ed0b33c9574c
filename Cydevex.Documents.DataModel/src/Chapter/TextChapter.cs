/*
 * Holds one text chapter of a document as reactive level, name and content values, plus three
 * flags that are fixed at construction. Name returns ChapterName itself, and every reactive
 * property is collected in _d so that they are disposed together.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Runtime.Serialization;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Documents.DataModel.Chapter;


[Disposable("_d")]
public sealed partial class TextChapter
    : IChapterLike
{
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    /// <summary>
    /// If not given, level is null and name is the empty string; the three flags are stored exactly
    /// as passed and cannot change afterwards.
    /// </summary>
    public TextChapter(IDocumentData documentData, string content, int? level = default, string name = "", bool isOnly = false, bool isAll = false, bool chapterNameIsInContent = false)
    {
        Document = documentData;
        ChapterLevel = new ReactivePropertySlim<int?>(level).AddTo(_d);
        ChapterName = new ReactivePropertySlim<string>(name).AddTo(_d);
        ChapterContent = new ReactivePropertySlim<string>(content).AddTo(_d);
        // Selected starts as false.
        Selected = new ReactivePropertySlim<bool>().AddTo(_d);

        IsOnly = isOnly;
        IsAllText = isAll;
        ChapterNameIsInContent = chapterNameIsInContent;
    }

    public ReactivePropertySlim<int?> ChapterLevel { get; }
    public ReactivePropertySlim<string> ChapterName { get; }
    public ReactivePropertySlim<string> ChapterContent { get; }
    public bool IsOnly { get; }
    public bool IsAllText { get; }
    public bool ChapterNameIsInContent { get; }
    public ChapterType Type { get; }

    public IDocumentData Document { get; }
    /// <summary>
    /// This is the same instance as ChapterName, so a change made through Name is a change to
    /// ChapterName, and no extra subscription is needed.
    /// </summary>
    public ReactivePropertySlim<string> Name => ChapterName;
    public ReactivePropertySlim<bool> Selected { get; }
}
