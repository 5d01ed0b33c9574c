/*
 * Tracks whether a document's text differs from a saved snapshot. Derived classes supply GetText.
 * Saved stores the text's lines as InitialData and clears Modified, and OnChanged recomputes
 * Modified by comparing the current lines with that snapshot. Reactive properties and
 * subscriptions are added to _d, and ObserveTable turns a table's change events into one stream.
 */
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Documents.DataModel;

/// <summary>
/// 文書データに共通する出所、名前、メタデータ、ルビ、変更状態を持ちます。
/// </summary>
/// <remarks>
/// 派生クラスはコンストラクタの最後で <see cref="Saved"/> を呼んで初期のデータを決め、内容が変わるたびに
/// <see cref="OnChanged"/> を呼びます。
/// </remarks>
[Disposable("_d")]
public abstract partial class DocumentDataBase
{
    [IgnoreDataMember]
    protected readonly CompositeDisposable _d = [];

    /// <summary>
    /// Only Saved and OnChanged write this. Outside code sees it only through the read-only
    /// Modified.
    /// </summary>
    private readonly ReactivePropertySlim<bool> _modified;

    protected DocumentDataBase(DocumentOrigin documentOrigin, IEnumerable<IMetadata> metadata, IEnumerable<IRuby> rubies)
    {
        DocumentOrigin = documentOrigin;
        Name = new ReactivePropertySlim<string>(documentOrigin.FileName).AddTo(_d);
        Metadata = new DocumentDataMetadataCollection(metadata);
        Rubies = new DocumentDataRubyCollection(rubies);
        _modified = new ReactivePropertySlim<bool>().AddTo(_d);
        Modified = _modified.ToReadOnlyReactivePropertySlim().AddTo(_d);
    }

    public DocumentOrigin DocumentOrigin { get; }
    public ReactivePropertySlim<string> Name { get; }
    public IDocumentDataMetadataCollection Metadata { get; }
    public IDocumentDataRubyCollection Rubies { get; }
    public ReadOnlyReactivePropertySlim<bool> Modified { get; }
    public IReadOnlyList<string> InitialData { get; private set; } = [];
    /// <summary>
    /// The text is split on LF only, so "a\nb" gives ["a","b"] and "" gives one empty line. A CR
    /// from CRLF text stays at the end of each line.
    /// </summary>
    public IReadOnlyList<string> CurrentData => GetText().Split('\n');

    /// <summary>
    /// 今のデータを初期のデータとし、変更なしにします。
    /// </summary>
    public void Saved()
    {
        // GetText is abstract, so this must run after the derived constructor has built its state.
        // The base constructor cannot call it.
        InitialData = CurrentData;
        _modified.Value = false;
    }

    /// <summary>
    /// 文書の今のテキストを取得します。
    /// </summary>
    protected abstract string GetText();

    /// <summary>
    /// 今のデータを初期のデータと比べて変更状態を更新します。
    /// </summary>
    protected void OnChanged()
    {
        // The comparison is line by line and in order, so undoing an edit back to the saved text
        // gives false again.
        _modified.Value = !CurrentData.SequenceEqual(InitialData);
    }

    /// <summary>
    /// 表のセル、行、列、名前が変わるたびに通知します。
    /// </summary>
    protected static IObservable<Unit> ObserveTable(ObservableTable table)
    {
        // Either event yields one Unit, so subscribers learn only that something changed, not what
        // changed.
        return Observable.FromEventPattern(h => table.Modified += h, h => table.Modified -= h).Select(_ => Unit.Default)
            .Merge(Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => table.PropertyChanged += h, h => table.PropertyChanged -= h).Select(_ => Unit.Default));
    }
}
