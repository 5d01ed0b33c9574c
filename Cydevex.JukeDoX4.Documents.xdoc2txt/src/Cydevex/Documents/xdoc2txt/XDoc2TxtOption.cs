using Cydevex.Extensions.Location;

namespace Cydevex.Documents.xdoc2txt;

/// <summary>
/// xdoc2txt による読み込みの設定
/// </summary>
public sealed record XDoc2TxtOption
{
    /// <summary>
    /// xd2txlib.dll のパス。ファイルがない場合はアプリケーションのフォルダーとユーザーのローカルデータのフォルダーを探します。
    /// </summary>
    public SpecialPath Dll { get; init; } = new();

    /// <summary>
    /// xdoc2txt を使うかどうか。
    /// </summary>
    public XDoc2TxtMode Mode { get; init; } = XDoc2TxtMode.Normal;
}
