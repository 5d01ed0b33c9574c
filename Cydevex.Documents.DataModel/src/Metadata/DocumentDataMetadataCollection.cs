using System.Collections.ObjectModel;

namespace Cydevex.Documents.DataModel.Metadata;

/// <summary>
/// ドキュメントメタデータコレクションです。
/// </summary>
public sealed class DocumentDataMetadataCollection : ObservableCollection<IMetadata>, IDocumentDataMetadataCollection
{
    /// <summary>
    /// 新しいインスタンスを作ります。
    /// </summary>
    public DocumentDataMetadataCollection()
    {
    }

    /// <summary>
    /// 新しいインスタンスを作ります。
    /// </summary>
    /// <param name="metadata">メタデータ</param>
    public DocumentDataMetadataCollection(IEnumerable<IMetadata> metadata) : base(metadata)
    {
    }
}
