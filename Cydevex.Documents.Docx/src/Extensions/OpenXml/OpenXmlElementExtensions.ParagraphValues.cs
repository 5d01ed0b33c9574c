/*
 * Reads Open XML Wordprocessing paragraph and run property elements as plain nullable values, so
 * callers can chain property lookups without null checks. Enum, integer and string attributes give
 * null when either the element or its attribute is missing. On/off elements give null only when
 * the element itself is absent, and true when it is present without a usable val. Apart from
 * Style, which calls ParagraphStyleId and then walks up to the document's styles part, the methods
 * share no state and need no call order.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// The attribute is a string in twentieths of a point, 1440 to the inch, so "720" gives 0.5. A
    /// missing or unparsable Right gives 0 rather than null; only a null element gives null.
    /// </summary>
    public static double? GetAbsoluteRightInInches(this Indentation ind)
    {
        if (ind == null) return null;
        return ((double.TryParse(ind.Right?.Value, out var rightDxa) ? rightDxa : 0) / 1440);
    }

    /// <summary>
    /// Unlike the right indent, a missing FirstLine gives null. A present but unparsable value
    /// still gives 0, and "360" gives 0.25.
    /// </summary>
    public static double? GetFirstLineInInches(this Indentation ind)
    {
        if (ind == null) return null;
        if (ind.FirstLine == null) return null;
        return ((double.TryParse(ind.FirstLine?.Value, out var firstLineDxa) ? firstLineDxa : 0) / 1440);
    }

    /// <summary>
    /// Same conversion as first line, so "1440" gives 1.0. Callers can tell a hanging indent from a
    /// first-line indent by which of the two methods returns non-null.
    /// </summary>
    public static double? GetHangingInInches(this Indentation ind)
    {
        if (ind == null) return null;
        if (ind.Hanging == null) return null;
        return ((double.TryParse(ind.Hanging?.Value, out var hangingDxa) ? hangingDxa : 0) / 1440);
    }

    /// <summary>
    /// The three checks cover an absent element, an absent val attribute and an attribute whose
    /// enum value is unset; each gives null.
    /// </summary>
    public static JustificationValues? Justification(this Justification justification)
    {
        if (justification == null) return null;
        if (justification.Val == null) return null;
        if (!justification.Val.HasValue) return null;
        return justification.Val.Value;
    }

    /// <summary>
    /// Like Bold, an element without val gives true here; only an absent element gives null.
    /// </summary>
    public static bool? KeepLines(this KeepLines e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    /// <summary>
    /// Same on/off pattern as KeepLines: a present element with no val counts as on.
    /// </summary>
    public static bool? KeepNext(this KeepNext e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? Kinsoku(this Kinsoku e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? MirrorIndents(this MirrorIndents e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    /// <summary>
    /// Null-safe child accessor so lookups chain, for example numPr.NumberingId().NumberingId()
    /// gives the numId as int? even when numPr is null.
    /// </summary>
    public static Inserted? Inserted(this NumberingProperties? e)
    {
        if (e == null) return null;
        return e.Inserted;
    }

    public static NumberingChange? NumberingChange(this NumberingProperties? e)
    {
        if (e == null) return null;
        return e.NumberingChange;
    }

    public static NumberingId? NumberingId(this NumberingProperties? e)
    {
        if (e == null) return null;
        return e.NumberingId;
    }

    /// <summary>
    /// Overload on the child element that unwraps its integer val; null when the element or val is
    /// missing.
    /// </summary>
    public static int? NumberingId(this NumberingId e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (!e.Val.HasValue) return null;
        return e.Val.Value;
    }

    /// <summary>
    /// Chains with the int? overload below to read the list level, for example
    /// numPr.NumberingLevelReference().NumberingLevelReference().
    /// </summary>
    public static NumberingLevelReference NumberingLevelReference(this NumberingProperties e)
    {
        if (e == null) return null;
        return e.NumberingLevelReference;
    }

    public static int? NumberingLevelReference(this NumberingLevelReference e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (!e.Val.HasValue) return null;
        return e.Val.Value;
    }

    /// <summary>
    /// Returns the raw integer outline level with no range check.
    /// </summary>
    public static int? OutlineLevel(this OutlineLevel e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (!e.Val.HasValue) return null;
        return e.Val.Value;
    }

    public static bool? OverflowPunctuation(this OverflowPunctuation e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? PageBreakBefore(this PageBreakBefore e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    /// <summary>
    /// Returns null whatever element is passed; Available below reports whether borders are set.
    /// </summary>
    public static bool? ParagraphBorders(this ParagraphBorders b) => null;

    /// <summary>
    /// Only the top, bottom, left and right children are checked, so an element holding only other
    /// border kinds gives false.
    /// </summary>
    public static bool Available(this ParagraphBorders paragraphBorders)
    {
        if (paragraphBorders == null) return false;
        if (paragraphBorders.TopBorder != null) return true;
        if (paragraphBorders.BottomBorder != null) return true;
        if (paragraphBorders.LeftBorder != null) return true;
        if (paragraphBorders.RightBorder != null) return true;
        return false;
    }

    /// <summary>
    /// Both return null whatever the argument.
    /// </summary>
    public static bool? ParagraphMarkRunProperties(this ParagraphMarkRunProperties b) => null;
    public static bool? ParagraphPropertiesChange(this ParagraphPropertiesChange b) => null;

    /// <summary>
    /// Null for an absent element, an absent attribute or an unset string value; an empty string is
    /// passed through.
    /// </summary>
    public static string? ParagraphStyleId(this ParagraphStyleId e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (e.Val is StringValue val && val.HasValue && val.Value != null)
        {
            return e.Val.Value;
        }
        return null;
    }

    /// <summary>
    /// ParagraphStyleId already handles a null p, so a null receiver returns null before the later
    /// p == null check is reached.
    /// </summary>
    public static Style Style(this ParagraphStyleId p)
    {
        var styleId = p.ParagraphStyleId();
        if (styleId == null) return null;
        // An id that is empty or only whitespace cannot name a style, so the lookup is skipped.
        if (string.IsNullOrWhiteSpace(styleId)) return null;

        MainDocumentPart md;
        if (p == null) return null;

        md = p.GetMainDocumentPart();
        if (md == null) return null;

        StyleDefinitionsPart sdp;
        sdp = md.StyleDefinitionsPart;
        if (sdp == null) return null;

        Styles s;
        s = sdp.Styles;
        if (s == null) return null;

        // Matches ids with ordinal, case-sensitive equality and takes the first hit in document
        // order if ids repeat. Styles without a type attribute are skipped even when the id
        // matches, and the type is not compared, so a style of any kind with that id can be
        // returned.
        var query = s.Elements<Style>()!
            .Where(s => s.Type?.HasValue == true)!
            .Where(s => s.StyleId?.HasValue == true)!
            .Where(s => s.StyleId?.Value == styleId);

        var result = query.FirstOrDefault();
        return result;
    }
    /// <summary>
    /// The value is returned as parsed, in twentieths of a point, with no inch conversion, so "240"
    /// gives 240. Unlike the indentation methods, an unparsable value gives null instead of 0.
    /// </summary>
    public static double? After(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.After == null) return null;
        if (e.After is { } val && val.HasValue)
        {
            if (!double.TryParse(val.Value, out var res))
            {
                return null;
            }

            return res;
        }
        return null;
    }

    /// <summary>
    /// This is a plain attribute, not an on/off element, so a missing attribute gives null rather
    /// than true.
    /// </summary>
    public static bool? AfterAutoSpacing(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.AfterAutoSpacing == null) return null;
        if (e.AfterAutoSpacing is { } val && val.HasValue)
        {
            return val.Value;
        }
        return null;
    }

    /// <summary>
    /// Returns the raw integer attribute unchanged.
    /// </summary>
    public static int? AfterLines(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.AfterLines == null) return null;
        if (e.AfterLines is { } v && v.HasValue)
        {
            return v.Value;
        }
        return null;
    }
    /// <summary>
    /// Mirrors After: raw value with no conversion, and null when the value is absent or
    /// unparsable.
    /// </summary>
    public static double? Before(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.Before == null) return null;
        if (e.Before is { } v && v.HasValue)
        {

            if (!double.TryParse(v.Value, out var res))
            {
                return null;
            }
            return res;
        }
        return null;
    }

    public static bool? BeforeAutoSpacing(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.BeforeAutoSpacing == null) return null;
        if (e.BeforeAutoSpacing is { } v && v.HasValue)
        {
            return v.Value;
        }
        return null;
    }

    public static int? BeforeLines(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.BeforeLines == null) return null;
        if (e.BeforeLines is { } a && a.HasValue)
        {
            return a.Value;
        }
        return null;
    }

    /// <summary>
    /// The number only has meaning together with LineRule: under the auto rule it counts 240ths of
    /// a line, so 360 means 1.5 lines, while exact and at-least rules read it as twentieths of a
    /// point.
    /// </summary>
    public static double? Line(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.Line == null) return null;
        if (e.Line is { } val && val.HasValue)
        {
            if (!double.TryParse(val.Value, out var result)) return null;
            return result;
        }
        return null;
    }

    /// <summary>
    /// Pair this with Line; null means the rule attribute was not written.
    /// </summary>
    public static LineSpacingRuleValues? LineRule(this SpacingBetweenLines e)
    {
        if (e == null) return null;
        if (e.LineRule == null) return null;
        if (e.LineRule is { } val && val.HasValue)
        {
            return e.LineRule.Value;
        }
        return null;
    }

    /// <summary>
    /// Same on/off pattern: a present element with no val counts as on.
    /// </summary>
    public static bool? SuppressAutoHyphens(this SuppressAutoHyphens e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? SuppressLineNumbers(this SuppressLineNumbers e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? SuppressOverlap(this SuppressOverlap e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    /// <summary>
    /// A null element yields an empty sequence, so callers can enumerate without a null check.
    /// Children other than TabStop are skipped.
    /// </summary>
    public static IEnumerable<TabStop> Tabs(this Tabs e)
    {
        return e?.Elements<TabStop>()!
             ?? Enumerable.Empty<TabStop>();
    }

    public static TabStopLeaderCharValues? Leader(this TabStop e)
    {
        if (e == null) return null;
        if (e.Leader == null) return null;
        if (e.Leader is { } val && val.HasValue)
        {
            return e.Leader.Value;
        }
        return null;
    }

    /// <summary>
    /// Position is the raw signed integer from the attribute, in twentieths of a point, with no
    /// conversion.
    /// </summary>
    public static int? Position(this TabStop e)
    {
        if (e == null) return null;
        if (e.Position == null) return null;
        if (e.Position is { } val && val.HasValue)
        {
            return e.Position.Value;
        }
        return null;
    }

    /// <summary>
    /// Returns the tab stop's kind from its val attribute. This shares its name with the overload
    /// below, and the receiver type selects which one runs.
    /// </summary>
    public static TabStopValues? TextAlignment(this TabStop e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (e.Val is { } val && val.HasValue)
        {
            return e.Val.Value;
        }
        return null;
    }

    /// <summary>
    /// Reads the paragraph-level element for vertical alignment of text on a line, not a tab stop.
    /// </summary>
    public static VerticalTextAlignmentValues? TextAlignment(this DocumentFormat.OpenXml.Wordprocessing.TextAlignment e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (e.Val is { } val && val.HasValue)
        {
            return e.Val.Value;
        }
        return null;
    }

    /// <summary>
    /// Null for an absent element or val, since no default value is assumed here.
    /// </summary>
    public static TextBoxTightWrapValues? TextBoxTightWrap(this DocumentFormat.OpenXml.Wordprocessing.TextBoxTightWrap e)
    {
        if (e == null) return null;
        if (e.Val == null) return null;
        if (e.Val is { } val && val.HasValue)
        {
            return e.Val.Value;
        }
        return null;
    }

    /// <summary>
    /// Same on/off pattern as the other toggles.
    /// </summary>
    public static bool? TopLinePunctuation(this DocumentFormat.OpenXml.Wordprocessing.TopLinePunctuation e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? WidowControl(this DocumentFormat.OpenXml.Wordprocessing.WidowControl e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    public static bool? WordWrap(this DocumentFormat.OpenXml.Wordprocessing.WordWrap e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (!e.Val.HasValue) return true;
        return e.Val.Value;
    }

    /// <summary>
    /// Gives the same results as the other toggles with the branches reordered: a null element
    /// gives null, and an element without a usable val gives true.
    /// </summary>
    public static bool? Bold(this DocumentFormat.OpenXml.Wordprocessing.Bold e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (e.Val.HasValue)
        {
            return e.Val.Value;
        }
        return true;
    }

    /// <summary>
    /// Same reading as Bold, applied to the complex-script bold run property.
    /// </summary>
    public static bool? BoldComplexScript(this DocumentFormat.OpenXml.Wordprocessing.BoldComplexScript e)
    {
        if (e == null) return null;
        if (e.Val == null) return true;
        if (e.Val.HasValue)
        {
            return e.Val.Value;
        }
        return true;
    }
}
