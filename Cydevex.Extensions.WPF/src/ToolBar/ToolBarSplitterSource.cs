namespace Cydevex.Extensions.WPF.ToolBar;

/// <summary>
/// ツールバースプリッターの情報を表します。
/// </summary>
/// <remarks>
/// 各ツールバーのコンテンツビジュアルの詳細は抽象レベルでは定義しない。
/// </remarks>
public sealed record ToolBarSplitterSource : IToolBarSource
{
}
