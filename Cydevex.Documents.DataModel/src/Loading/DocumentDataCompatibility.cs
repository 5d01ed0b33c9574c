using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel.Loading;

/// <summary>
/// 読込機能が文書を読み込めることを表します。
/// </summary>
/// <param name="DocumentOrigin">読み込める文書の出所。</param>
/// <param name="Priority">優先度。値が大きい読込機能が選ばれます。</param>
/// <param name="OverWrite">元のファイルに上書き保存できるかどうか。</param>
public sealed record DocumentDataCompatibility(DocumentOrigin DocumentOrigin, int Priority = DocumentLoader.Normal, bool OverWrite = false);

/// <summary>
/// 読込機能が一つのファイルから読み込める文書の一覧を表します。
/// </summary>
public sealed class DocumentDataCompatibilities
{
    public DocumentDataCompatibilities(params IEnumerable<DocumentDataCompatibility> compatibilities)
    {
        Compatibilities = compatibilities.ToArray();
    }

    /// <summary>
    /// 読み込める文書の一覧を取得します。
    /// </summary>
    public IReadOnlyList<DocumentDataCompatibility> Compatibilities { get; }

    /// <summary>
    /// 読み込める文書があるかどうかを取得します。
    /// </summary>
    public bool Available => Compatibilities.Count > 0;
}
