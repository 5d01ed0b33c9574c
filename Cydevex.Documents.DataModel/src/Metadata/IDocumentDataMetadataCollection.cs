using System.Collections.Specialized;

namespace Cydevex.Documents.DataModel.Metadata;

/// <summary>
/// 文書データのメタデータコレクションを表します。
/// </summary>
public interface IDocumentDataMetadataCollection : IList<IMetadata>, IReadOnlyList<IMetadata>, INotifyCollectionChanged
{
    /// <summary>
    /// 要素数を取得します。
    /// </summary>
    new int Count { get; }
}
