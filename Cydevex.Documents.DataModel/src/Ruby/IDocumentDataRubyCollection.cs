using System.Collections.Specialized;

namespace Cydevex.Documents.DataModel.Ruby;

/// <summary>
/// 文書データのルビコレクションを表します。
/// </summary>
public interface IDocumentDataRubyCollection : IList<IRuby>, IReadOnlyList<IRuby>, INotifyCollectionChanged
{
    /// <summary>
    /// 要素数を取得します。
    /// </summary>
    new int Count { get; }
}
