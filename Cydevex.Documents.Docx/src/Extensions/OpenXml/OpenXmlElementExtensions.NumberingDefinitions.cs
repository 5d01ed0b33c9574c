/*
 * Extension methods that read numbering definitions (numbering instances, abstract numbering
 * definitions and their levels) from an Open XML word-processing document. Most members unwrap an
 * optional attribute into a nullable CLR value, returning null when the element, its attribute or
 * the attribute's value is absent, so callers can chain them on possibly missing children. The two
 * Resolve methods and Style follow a linked style id through the element's main document part into
 * the style definitions part, and return the first style of the expected type with that id.
 * GetNumberingText, GetNumberingTextSuffix and the two Css methods combine these unwrappers to
 * turn a level's format, level text and suffix into marker text or CSS property pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Returns the abstract numbering id that a numbering instance points to, or null when the
    /// child element or its value is missing; the instance itself must not be null, because its
    /// property is read directly.
    /// </summary>
    public static int? AbstractNumId(this NumberingInstance numberingInstance)
        => numberingInstance.AbstractNumId is not null
           && numberingInstance.AbstractNumId.Val is not null
           && numberingInstance.AbstractNumId.Val.HasValue
            ? numberingInstance.AbstractNumId.Val.Value
            : null;

    /// <summary>
    /// Returns the id attribute of an abstract numbering definition, the value that a numbering
    /// instance's AbstractNumId refers to; null when the attribute is unset.
    /// </summary>
    public static int? AbstractNumberId(this AbstractNum abstractNum)
        => abstractNum.AbstractNumberId is not null
           && abstractNum.AbstractNumberId is not null
           && abstractNum.AbstractNumberId.HasValue
               ? abstractNum.AbstractNumberId.Value
               : null;

    /// <summary>
    /// Yields only direct Level children, in document order; nested elements of other types are
    /// skipped.
    /// </summary>
    public static IEnumerable<Level> Levels(this AbstractNum abstractNum)
        => abstractNum.Elements<Level>();

    /// <summary>
    /// Accepts a null element and returns the raw name string, or null when the element or its
    /// value is absent.
    /// </summary>
    public static string? AbstractNumDefinitionName(this AbstractNumDefinitionName? abstractNumDefinitionName)
        => abstractNumDefinitionName is not null
           && abstractNumDefinitionName.Val is not null
           && abstractNumDefinitionName.Val.HasValue
           && abstractNumDefinitionName.Val.Value is not null
            ? abstractNumDefinitionName.Val.Value
            : null;

    /// <summary>
    /// The attribute wrapper is converted to the enum through an explicit cast, which is reached
    /// only after HasValue has been confirmed.
    /// </summary>
    public static MultiLevelValues? MultiLevelType(this MultiLevelType? multiLevelType)
        => multiLevelType is not null
           && multiLevelType.Val is not null
           && multiLevelType.Val.HasValue
            ? (MultiLevelValues)multiLevelType.Val
            : null;

    /// <summary>
    /// Returns the attribute text as stored, without parsing it as a number.
    /// </summary>
    public static string? Nsid(this Nsid? nsid)
        => nsid is not null
           && nsid.Val is not null
           && nsid.Val.HasValue
           && nsid.Val.Value is not null
            ? nsid.Val.Value
            : null;

    public static string? NumberingStyleLink(this NumberingStyleLink? numberingStyleLink)
        => numberingStyleLink is not null
           && numberingStyleLink.Val is not null
           && numberingStyleLink.Val.HasValue
           && numberingStyleLink.Val.Value is not null
            ? numberingStyleLink.Val.Value
            : null;

    /// <summary>
    /// Maps a numbering-style link to the style it names, returning null at the first missing
    /// piece: the link, its id, the main document part, the style definitions part or the styles
    /// root.
    /// </summary>
    public static Style? Resolve(this NumberingStyleLink? numberingStyleLink)
    {
        if (numberingStyleLink is null)
        {
            return null;
        }

        var styleId = numberingStyleLink.NumberingStyleLink();

        if (styleId is null)
        {
            return null;
        }

        // An id that is empty or only whitespace is treated the same as no link, so no lookup is
        // made for it.
        if (string.IsNullOrWhiteSpace(styleId))
        {
            return null;
        }

        // The main document part is found from the element itself; when it yields null, no style
        // can be looked up and the result is null.
        var mainDocumentPart = numberingStyleLink.GetMainDocumentPart();

        if (mainDocumentPart is null)
        {
            return null;
        }

        var styleDefinitionsPart = mainDocumentPart.StyleDefinitionsPart;

        if (styleDefinitionsPart is null)
        {
            return null;
        }

        var styles = styleDefinitionsPart.Styles;

        if (styles is null)
        {
            return null;
        }

        // Only styles of type Numbering match, and ids are compared with ordinal, case-sensitive
        // string equality; when several styles share the id, the first in document order wins.
        return styles.Elements<Style>()
                     .Where(s => s.Type is not null)
                     .Where(s => s.Type?.HasValue == true)
                     .Where(s => s.Type?.Value == StyleValues.Numbering)
                     .Where(s => s.StyleId is not null)
                     .Where(s => s.StyleId?.HasValue == true)
                     .Where(s => s.StyleId?.Value == styleId)
                     .FirstOrDefault();
    }

    public static string? StyleLink(this StyleLink? styleLink)
        => styleLink is not null
           && styleLink.Val is not null
           && styleLink.Val.HasValue
           && styleLink.Val.Value is not null
            ? styleLink.Val.Value
            : null;

    /// <summary>
    /// Follows the same steps as the numbering-style Resolve, but the final lookup matches
    /// Paragraph styles instead of Numbering styles.
    /// </summary>
    public static Style? Resolve(this StyleLink? styleLink)
    {
        if (styleLink is null)
        {
            return null;
        }

        var styleId = styleLink.StyleLink();

        if (styleId is null)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(styleId))
        {
            return null;
        }

        var mainDocumentPart = styleLink.GetMainDocumentPart();

        if (mainDocumentPart is null)
        {
            return null;
        }

        var styleDefinitionsPart = mainDocumentPart.StyleDefinitionsPart;

        if (styleDefinitionsPart is null)
        {
            return null;
        }

        var styles = styleDefinitionsPart.Styles;

        if (styles is null)
        {
            return null;
        }

        // A style with the right id but a different type, for example Character, is not returned;
        // the result is null in that case.
        return styles.Elements<Style>()
                     .Where(s => s.Type is not null)
                     .Where(s => s.Type?.HasValue == true)
                     .Where(s => s.Type?.Value == StyleValues.Paragraph)
                     .Where(s => s.StyleId is not null)
                     .Where(s => s.StyleId?.HasValue == true)
                     .Where(s => s.StyleId?.Value == styleId)
                     .FirstOrDefault();
    }

    public static string? TemplateCode(this TemplateCode? templateCode)
        => templateCode is not null
           && templateCode.Val is not null
           && templateCode.Val.HasValue
           && templateCode.Val.Value is not null
            ? templateCode.Val.Value
            : null;

    /// <summary>
    /// Returns the level index that an override targets; the override itself must not be null.
    /// </summary>
    public static int? LevelIndex(this LevelOverride levelOverride)
        => levelOverride.LevelIndex is not null
           && levelOverride.LevelIndex.HasValue
            ? levelOverride.LevelIndex.Value
            : null;

    /// <summary>
    /// Finds the paragraph style that a level is tied to through its paragraph-style child, using
    /// the same part lookup as the Resolve methods.
    /// </summary>
    public static Style? Style(this Level? level)
    {
        if (level is null)
        {
            return null;
        }

        // The unwrapper accepts a null child element, so a level without a paragraph-style child
        // reaches the null return just below.
        var styleId = level.ParagraphStyleIdInLevel.ParagraphStyleIdInLevel();

        if (styleId is null)
        {
            return null;
        }

        if (string.IsNullOrWhiteSpace(styleId))
        {
            return null;
        }

        var mainDocumentPart = level.GetMainDocumentPart();

        if (mainDocumentPart is null)
        {
            return null;
        }

        var styleDefinitionsPart = mainDocumentPart.StyleDefinitionsPart;

        if (styleDefinitionsPart is null)
        {
            return null;
        }

        var styles = styleDefinitionsPart.Styles;

        if (styles is null)
        {
            return null;
        }

        // The null-conditional checks here already cover a missing Type or StyleId, so only
        // Paragraph styles whose id equals the level's style id can match.
        return styles.Elements<Style>()
                     .Where(s => s.Type?.HasValue == true)
                     .Where(s => s.Type?.Value == StyleValues.Paragraph)
                     .Where(s => s.StyleId?.HasValue == true)
                     .Where(s => s.StyleId?.Value == styleId)
                     .FirstOrDefault();
    }

    /// <summary>
    /// Unlike the other level unwrappers, this one accepts a null level and returns null for it.
    /// </summary>
    public static int? LevelIndex(this Level? level)
        => level is null
           ? null
           : level.LevelIndex is not null
             && level.LevelIndex.HasValue
                ? level.LevelIndex.Value
                : null;

    /// <summary>
    /// The level must not be null; an absent tentative attribute gives null rather than false.
    /// </summary>
    public static bool? Tentative(this Level level)
        => level.Tentative is not null
           && level.Tentative.HasValue
            ? level.Tentative.Value
            : null;

    public static bool? IsLegalNumberingStyle(this IsLegalNumberingStyle isLegalNumberingStyle)
        => isLegalNumberingStyle is not null
           && isLegalNumberingStyle.Val is not null
           && isLegalNumberingStyle.Val.HasValue
            ? isLegalNumberingStyle.Val.Value
            : null;

    public static bool? LegacyNumbering(this LegacyNumbering legacyNumbering)
        => legacyNumbering is not null
           && legacyNumbering.Legacy is not null
           && legacyNumbering.Legacy.HasValue
            ? legacyNumbering.Legacy.Value
            : null;

    /// <summary>
    /// The indent is stored as text and parsed with double.TryParse under the current culture; for
    /// example "360" gives 360.0, while text that does not parse gives null.
    /// </summary>
    public static double? LegacyIndent(this LegacyNumbering legacyNumbering)
        => legacyNumbering is not null
           && legacyNumbering.LegacyIndent is not null
           && legacyNumbering.LegacyIndent.HasValue
           && double.TryParse(legacyNumbering.LegacyIndent.Value, out var result)
            ? result
            : null;

    public static double? LegacySpace(this LegacyNumbering legacyNumbering)
        => legacyNumbering is not null
           && legacyNumbering.LegacySpace is not null
           && legacyNumbering.LegacySpace.HasValue
           && double.TryParse(legacyNumbering.LegacySpace.Value, out var result)
            ? result
            : null;

    /// <summary>
    /// Takes a level-justification element and returns its justification value, or null when the
    /// element or its value is missing.
    /// </summary>
    public static LevelJustificationValues? LegacySpace(this LevelJustification levelJustification)
        => levelJustification is not null
           && levelJustification.Val is not null
           && levelJustification.Val.HasValue
            ? levelJustification.Val.Value
            : null;

    public static int? LevelPictureBulletId(this LevelPictureBulletId levelPictureBulletId)
        => levelPictureBulletId is not null
           && levelPictureBulletId.Val is not null
           && levelPictureBulletId.Val.HasValue
            ? levelPictureBulletId.Val.Value
            : null;

    public static LevelJustificationValues? LevelJustification(this LevelJustification levelSuffix)
        => levelSuffix is not null
           && levelSuffix.Val is not null
           && levelSuffix.Val.HasValue
            ? levelSuffix.Val.Value
            : null;

    public static int? LevelRestart(this LevelRestart levelRestart)
        => levelRestart is not null
           && levelRestart.Val is not null
           && levelRestart.Val.HasValue
            ? levelRestart.Val.Value
            : null;

    public static LevelSuffixValues? LevelSuffix(this LevelSuffix levelSuffix)
        => levelSuffix is not null
           && levelSuffix.Val is not null
           && levelSuffix.Val.HasValue
            ? levelSuffix.Val.Value
            : null;

    public static string? LevelText(this LevelText levelText)
        => levelText is not null
           && levelText.Val is not null
           && levelText.Val.HasValue
           && levelText.Val.Value is not null
            ? levelText.Val.Value
            : null;

    public static NumberFormatValues? NumberingFormat(this NumberingFormat numberingFormat)
        => numberingFormat is not null
           && numberingFormat.Val is not null
           && numberingFormat.Val.HasValue
            ? numberingFormat.Val.Value
            : null;

    public static string? ParagraphStyleIdInLevel(this ParagraphStyleIdInLevel paragraphStyleIdInLevel)
        => paragraphStyleIdInLevel is not null
           && paragraphStyleIdInLevel.Val is not null
           && paragraphStyleIdInLevel.Val.HasValue
           && paragraphStyleIdInLevel.Val.Value is not null
            ? paragraphStyleIdInLevel.Val.Value
            : null;

    public static int? StartNumberingValue(this StartNumberingValue startNumberingValue)
        => startNumberingValue is not null
           && startNumberingValue.Val is not null
           && startNumberingValue.Val.HasValue
            ? startNumberingValue.Val.Value
            : null;

    /// <summary>
    /// Returns the literal marker text of a level with the number placeholders removed, or null
    /// when the format or the level text is missing.
    /// </summary>
    public static string? GetNumberingText(this Level level)
    {
        if (level is null)
        {
            return null;
        }

        var levelNumberingFormat = level.NumberingFormat.NumberingFormat();

        if (levelNumberingFormat is null)
        {
            return null;
        }

        var levelText = level.LevelText.LevelText();

        if (levelText is null)
        {
            return null;
        }

        // A placeholder is a percent sign followed by one digit from 1 to 9; every such
        // placeholder is removed, so "%1." becomes "." and "%1.%2." becomes "..".
        var levelTextHasIndentPlaceholder = System.Text.RegularExpressions.Regex.IsMatch(levelText, @"%[1-9]");

        var levelNumberingText = levelText;

        if (levelTextHasIndentPlaceholder)
        {
            levelNumberingText = System.Text.RegularExpressions.Regex.Replace(levelNumberingText, @"%[1-9]", "");
        }

        // Only the Bullet and Custom formats return text; every other format, decimal included,
        // falls through to null.
        if (levelNumberingFormat == NumberFormatValues.Bullet)
        {
            return levelNumberingText;
        }

        if (levelNumberingFormat == NumberFormatValues.Custom)
        {
            return levelNumberingText;
        }

        return null;
    }

    /// <summary>
    /// Maps the level suffix to the text placed after the marker: Tab gives a tab character and
    /// Space gives one space.
    /// </summary>
    public static string? GetNumberingTextSuffix(this Level level)
    {
        if (level is null)
        {
            return null;
        }

        var levelSuffix = level.LevelSuffix.LevelSuffix();

        if (levelSuffix == null)
        {
            return null;
        }

        switch (levelSuffix)
        {
            case LevelSuffixValues.Tab:
                return "\t";

            case LevelSuffixValues.Space:
                return " ";

            // Nothing, any other value and a missing suffix all give null, so callers add no
            // separator.
            case LevelSuffixValues.Nothing:
                return null;

            default:
                return null;
        }
    }

    /// <summary>
    /// Yields CSS property pairs for bullet-like markers in this order: content, then display, then
    /// white-space-collapse when the level has a suffix.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssNumberingText(this Level level)
    {
        if (level is null)
        {
            yield break;
        }

        string? content = null;
        string? display = null;

        var numberingFormat = level.NumberingFormat.NumberingFormat();

        if (numberingFormat is null)
        {
            yield break;
        }

        // Only the Bullet and None formats continue; numbered formats such as decimal yield no
        // pairs at all.
        if (numberingFormat is not NumberFormatValues.Bullet and not NumberFormatValues.None)
        {
            yield break;
        }

        var levelText = level.LevelText.LevelText();

        if (levelText is null)
        {
            yield break;
        }

        // Placeholders are stripped the same way as in GetNumberingText, so a bullet text of "o"
        // stays "o" and "%1" becomes an empty string.
        var levelTextHasIndentPlaceholder = System.Text.RegularExpressions.Regex.IsMatch(levelText, @"%[1-9]");

        var levelNumberingText = levelText;

        if (levelTextHasIndentPlaceholder)
        {
            levelNumberingText = System.Text.RegularExpressions.Regex.Replace(levelNumberingText, @"%[1-9]", "");
        }

        // Bullet and None both use the stripped text as content and differ only in the display
        // value written for each.
        if (numberingFormat == NumberFormatValues.Bullet)
        {
            content = levelNumberingText;
            display = "inline";
        }

        if (numberingFormat == NumberFormatValues.None)
        {
            {
                content = levelNumberingText;
                display = "inline ";
            }
        }

        // With the format limited to Bullet or None, one of the branches above has always set
        // content by this point; for example the text a"b becomes the CSS value "a\"b".
        if (content is not null)
        {
            // The content value is wrapped in double quotes to form a CSS string; any double quote
            // or backslash in the level text is escaped first.
            var escapedContent = content.Replace("\\", "\\\\").Replace("\"", "\\\"");
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.Content, $"\"{escapedContent}\"");
        }

        if (display is not null)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.Display, display);
        }

        // A suffix of Nothing maps to preserve, while Tab and Space map to discard; a level
        // without a suffix gets no white-space-collapse pair.
        var levelSuffix = level.LevelSuffix.LevelSuffix();

        if (levelSuffix is not null)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.WhiteSpaceCollapse,  levelSuffix == LevelSuffixValues.Nothing ? "preserve" : "discard");
        }
    }
    
    /// <summary>
    /// Yields CSS pairs for a level's number format; a missing format or level text stops the
    /// sequence before any pair, including the suffix pair.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssTextFormat(this Level level)
    {
        if (level is null)
        {
            yield break;
        }

        string? content = null;
        string? display = null;

        var numberingFormat = level.NumberingFormat.NumberingFormat();

        if (numberingFormat is null)
        {
            yield break;
        }

        var levelText = level.LevelText.LevelText();

        if (levelText is null)
        {
            yield break;
        }

        // Only the DecimalZero format adds a text-format pair, and its value is the shared
        // CssText.FormatStringDigit01 constant.
        if (numberingFormat == NumberFormatValues.DecimalZero)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.TextFormat, CssText.FormatStringDigit01);
        }
        
        // levelText is a format string, so we need to convert it to a CSS format string
        var levelTextHasIndentPlaceholder = System.Text.RegularExpressions.Regex.IsMatch(levelText, @"%[1-9]");

        var levelNumberingText = levelText;

        if (levelTextHasIndentPlaceholder)
        {
            levelNumberingText = System.Text.RegularExpressions.Regex.Replace(levelNumberingText, @"%[1-9]", "");
        }

        if (content is not null)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.Content, $"\"{content}\"");
        }

        if (display is not null)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.Display, display);
        }

        // The suffix maps to white-space-collapse exactly as in CssNumberingText: Nothing gives
        // preserve, any other suffix gives discard.
        var levelSuffix = level.LevelSuffix.LevelSuffix();

        if (levelSuffix is not null)
        {
            yield return new KeyValuePair<string, string>(OpenXmlElementCss.WhiteSpaceCollapse,  levelSuffix == LevelSuffixValues.Nothing ? "preserve" : "discard");
        }
    }
}
