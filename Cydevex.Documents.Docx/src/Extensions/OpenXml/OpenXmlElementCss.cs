namespace Cydevex.Documents.Docx.Extensions.OpenXml;

/// <summary>
/// CSS property names used by the numbering level converters.
/// </summary>
public static class OpenXmlElementCss
{
    public const string Content = "content";

    public const string Display = "display";

    public const string WhiteSpaceCollapse = "white-space-collapse";

    public const string TextFormat = "list-style-type";
}

/// <summary>
/// CSS values used by the numbering level converters.
/// </summary>
public static class CssText
{
    /// <summary>
    /// Two-digit decimal numbers with a leading zero: 01, 02, ...
    /// </summary>
    public const string FormatStringDigit01 = "decimal-leading-zero";
}
