namespace Cydevex.JukeDoX4.Documents.Pptx;

/// <summary>
/// PowerPoint ファイルの読み込み設定を表します。
/// </summary>
public sealed record PptxDocumentLoadSetting
{
    /// <summary>
    /// ノートのテキストを読み込まないかどうか。
    /// </summary>
    public bool IgnoreNoteText { get; init; }

    /// <summary>
    /// 図形のテキストを読み込むかどうか。
    /// </summary>
    public bool EnableShapeText { get; init; } = true;
}
