using Cydevex.Extensions.Modularity;

namespace Cydevex.JukeDoX.Translation;

/// <summary>
/// 表編集のセルと選択範囲を翻訳する機能を表します。
/// </summary>
public interface ITableEditorTranslationService
{
    /// <summary>
    /// セルの文字列を翻訳して置き換えます。
    /// </summary>
    ModelProcedure TranslateCell { get; }

    /// <summary>
    /// セル内の選択範囲を翻訳して置き換えます。
    /// </summary>
    ModelProcedure TranslateText { get; }
}
