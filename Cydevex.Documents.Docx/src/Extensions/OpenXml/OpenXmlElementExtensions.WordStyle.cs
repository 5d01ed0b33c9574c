/*
 * Turns Word formatting into CSS property name/value pairs, yielded lazily, for a paragraph, for
 * run properties and for a numbering level. Each method yields at most one pair, and yields
 * nothing when the needed setting or theme data is absent. The paragraph method reads the theme
 * fonts from the main document part, and it reads the font hint of one run.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    #region 获取文档属性
    public static IEnumerable<KeyValuePair<string, string>> GetWordStyle(this Paragraph paragraph)
    {
        if (paragraph.GetMainDocumentPart() is MainDocumentPart mainDocumentPart)
        {
            // The theme typefaces come from the minor font scheme. A missing link anywhere in that
            // chain leaves them null, and then no font is yielded.
            var themeFonts = mainDocumentPart.ThemePart?.Theme.ThemeElements?.FontScheme?.MinorFont;
            var defaultFonts = themeFonts?.LatinFont;
            var eastAsianFonts = themeFonts?.EastAsianFont;
            var complexScriptFonts = mainDocumentPart.ThemePart?.Theme.ThemeElements?.FontScheme?.MinorFont?.ComplexScriptFont;
            // Only the first Run found by DepthFirstSearch is used. Its RunFonts hint chooses
            // which theme typeface applies.
            var runFonts = paragraph.DepthFirstSearch(x => x is TextBoxContent).OfType<Run>().FirstOrDefault()?.RunProperties?.RunFonts;
            if (runFonts?.Hint is { HasValue: true })
            {
                // For example, an EastAsia hint with an East Asian theme typeface yields
                // font-family set to that name in double quotes. If the matching typeface is
                // missing, nothing is yielded, with no fallback to another script.
                if (runFonts.Hint.Value == FontTypeHintValues.Default && defaultFonts?.Typeface is { HasValue: true, Value: not null })
                {
                    yield return new("font-family", $"\"{defaultFonts.Typeface.Value}\"");
                }
                else if (runFonts.Hint.Value == FontTypeHintValues.EastAsia && eastAsianFonts?.Typeface is { HasValue: true, Value: not null })
                {
                    yield return new("font-family", $"\"{eastAsianFonts.Typeface.Value}\"");
                }
                else if (runFonts.Hint.Value == FontTypeHintValues.ComplexScript && complexScriptFonts?.Typeface is { HasValue: true, Value: not null })
                {
                    yield return new("font-family", $"\"{complexScriptFonts.Typeface.Value}\"");
                }
            }
        }
    }

    /// <summary>
    /// 获取样式
    /// </summary>
    /// <param name="properties"></param>
    /// <returns></returns>
    public static IEnumerable<KeyValuePair<string, string>> GetWordStyle(this RunProperties properties)
    {
        // A null properties value still reaches Vertical(). The pair is yielded only when
        // Vertical() returns exactly true.
        if ((properties?.CalculatedEastAsianLayout()).Vertical() == true)
            yield return new("writing-mode", "horizontal-tb");
    }
    #endregion

    #region SpanElement
    public static IEnumerable<KeyValuePair<string, string>> GetLevelStyle(this Level level)
    {
        var justification = level is not null ? level.LevelJustification.LevelJustification() : null;
        if (justification is not null)
        {
            // Any justification other than left, center or right maps to null, so no text-align is
            // yielded.
            var value = justification.Value == LevelJustificationValues.Left ? "left" :
                    justification.Value == LevelJustificationValues.Center ? "center" :
                    justification.Value == LevelJustificationValues.Right ? "right" : null;
            if (value is not null) yield return new("text-align", value);
        }
    }
    #endregion
}
