using System.Collections.ObjectModel;

namespace Cydevex.Documents.DataModel.Ruby;

/// <summary>
/// ルビコレクションです。
/// </summary>
public sealed class DocumentDataRubyCollection : ObservableCollection<IRuby>, IDocumentDataRubyCollection
{
    /// <summary>
    /// 新しいインスタンスを作ります。
    /// </summary>
    public DocumentDataRubyCollection()
    {
    }

    /// <summary>
    /// 新しいインスタンスを作ります。
    /// </summary>
    /// <param name="rubies">ルビ</param>
    public DocumentDataRubyCollection(IEnumerable<IRuby> rubies) : base(rubies)
    {
    }
}
