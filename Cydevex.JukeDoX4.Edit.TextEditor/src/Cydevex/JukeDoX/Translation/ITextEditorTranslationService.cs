using Cydevex.Extensions.Modularity;

namespace Cydevex.JukeDoX.Translation;

/// <summary>
/// テキスト編集の選択範囲を翻訳する機能を表します。
/// </summary>
public interface ITextEditorTranslationService
{
    /// <summary>
    /// 選択範囲を翻訳して置き換えます。
    /// </summary>
    ModelProcedure Translate { get; }
}
