using Cydevex.Documents.DataModel;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX.FileList;

/// <summary>
/// 編集したファイルを保存し、読み込む機能を表します。
/// </summary>
public interface IModifiedFileSerializer
{
    /// <summary>
    /// 文書データを保存します。
    /// </summary>
    ValueTask Serialize(string path, IDocumentData data, CancellationToken cancellationToken);

    /// <summary>
    /// 保存した文書データを読み込みます。読み込めない形式の場合は null を返します。
    /// </summary>
    ValueTask<IDocumentData?> Deserialize(DocumentOrigin documentOrigin, FilePath path, CancellationToken cancellationToken);

    /// <summary>
    /// 文書データを保存するファイルの拡張子を取得します。
    /// </summary>
    string GetSerializeExtension(IDocumentData? data);
}
