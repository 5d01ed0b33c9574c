namespace Cydevex.Extensions.WPF.ToolBar;

/// <summary>
/// ツールバー項目の情報を表します。
/// </summary>
/// <remarks>
/// ToolBarSourceTemplateSelector picks the template by the concrete type.
/// </remarks>
public interface IToolBarSource
{
}
