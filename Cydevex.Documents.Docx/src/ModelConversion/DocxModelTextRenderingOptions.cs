namespace Cydevex.Documents.Docx.ModelConversion;

public sealed record DocxModelTextRenderingOptions
{
    /// <summary>
    /// <see cref="DocxParagraphModel"/> の最後に改行コードを追加します
    /// </summary>
    public bool PrintParagraphBreak { get; init; } = true;
    
    /// <summary>
    /// <see cref="DocxSpecialTextModel"/> 内で、<see cref="IDocxTextModel.Text"/> を印字します
    /// </summary>
    public bool PrintField { get; init; } 
    
    /// <summary>
    /// Off by default, like PrintField, so only paragraph breaks and text-box contents print unless
    /// enabled.
    /// </summary>
    public bool PrintImageDescription { get; init; } 
    
    public bool PrintShapeTextBox { get; init; } = true;
}
