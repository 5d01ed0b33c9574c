/*
 * Turns a paragraph's effective formatting into CSS property name and value pairs, with one method
 * per formatting feature, and resolves that formatting through the Open XML inheritance chain.
 * Most Css methods are iterators, so their resolution runs only when the returned sequence is
 * enumerated; CssParagraphBorders and CssTextDirection do their work at call time instead. Apart
 * from the conditional format style and div id, the resolvers in the extension block check five
 * places in order: the paragraph's own properties, the numbering level's previous paragraph
 * properties, the numbering level's style, the paragraph or default style, and the document
 * defaults. CssSpacingBetweenLines also looks at neighbouring paragraphs through
 * CheckContextualSpacing to decide whether its margins collapse to zero.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Yields border pairs in the order top, bottom, left, right. A missing border set passes null
    /// for every side into CssBorderDeclarations.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssParagraphBorders(this Paragraph properties)
    {
        // This method is not an iterator, so the border lookup and all four CssBorderDeclarations
        // calls run as soon as it is called, not when the result is enumerated.
        var paragraphBorders = properties.ResolveParagraphBorders();

        return new IEnumerable<KeyValuePair<string, string>>[]
        {
            CssBorderDeclarations(paragraphBorders?.TopBorder, "top"),
            CssBorderDeclarations(paragraphBorders?.BottomBorder, "bottom"),
            CssBorderDeclarations(paragraphBorders?.LeftBorder, "left"),
            CssBorderDeclarations(paragraphBorders?.RightBorder, "right")
        }
        .Concat();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssParagraphMarkRunProperties(this Paragraph? properties)
    {
        var paragraphMarkRunProperties =
            properties?.ResolveParagraphMarkRunProperties().ParagraphMarkRunProperties();
        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssParagraphPropertiesChange(this Paragraph? properties)
    {
        var paragraphPropertiesChange = properties?.ResolveParagraphPropertiesChange().ParagraphPropertiesChange();
        yield break;
    }

    /// <summary>
    /// A background pair is emitted only when the pattern, color and fill all resolve to non-null
    /// values. ShadingConverter merges the three into one color, and ColorConverter turns that
    /// color into the CSS background value; if any of the three is missing, the sequence is empty.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssShading(this Paragraph properties)
    {
        var shading = properties.ResolveShading();
        if (shading.Shading() is { } shadingPattern && shading.Color() is { } shadingColor &&
            shading.Fill() is { } shadingFill)
        {
            var background =
                Converters.ColorConverter.ConvertBackground(
                    Converters.ShadingConverter.ResolveShadingColor(shadingPattern, shadingColor, shadingFill));
            yield return new KeyValuePair<string, string>("background", background);
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssSnapToGrid(this Paragraph properties)
    {
        var snapToGrid = properties?.ResolveSnapToGrid().SnapToGrid();
        yield break;
    }

    /// <summary>
    /// For each edge, contextual spacing comes first and forces a zero margin. Otherwise auto
    /// spacing, where an unset flag counts as false, turns off the margin for that edge completely.
    /// After that, a line-based value takes priority over an absolute one. Invariant formatting
    /// keeps a dot as the decimal separator whatever the current culture is.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssSpacingBetweenLines(this Paragraph paragraph)
    {
        var spacingBetweenLines = paragraph.ResolveSpacingBetweenLines();
        var (ignorePreviousSpacing, ignoreNextSpacing) = paragraph.CheckContextualSpacing();
        if (ignorePreviousSpacing)
        {
            yield return new KeyValuePair<string, string>("margin-top", "0");
        }
        else
        {
            if (spacingBetweenLines.BeforeAutoSpacing().GetValueOrDefault() is false)
            {
                if (spacingBetweenLines.BeforeLines() is { } spacingBefore)
                {
                    // BeforeLines is in hundredths of a line, so 150 gives 1.5 and is emitted as
                    // "1.50em".
                    var spacingEm = spacingBefore / 100.0;
                    yield return new KeyValuePair<string, string>("margin-top", FormattableString.Invariant($"{spacingEm:0.00}em"));
                }
                else if (spacingBetweenLines.Before() is { } before)
                {
                    // A Before of 480 gives 480 / 20 = 24, emitted as "24.00pt".
                    var spacingPt = before / 20.0;
                    yield return new KeyValuePair<string, string>("margin-top", FormattableString.Invariant($"{spacingPt:0.00}pt"));
                }
            }
        }
        
        if (ignoreNextSpacing)
        {
            yield return new KeyValuePair<string, string>("margin-bottom", "0");
        }
        else
        {
            // This mirrors the margin-top branch above. If AfterAutoSpacing is true, no
            // margin-bottom is emitted, so the browser's default margin applies.
            if (spacingBetweenLines.AfterAutoSpacing().GetValueOrDefault() is false)
            {
                if (spacingBetweenLines.AfterLines() is { } spacingAfter)
                {
                    // An AfterLines of 50 gives 0.5, which is emitted as "0.50em".
                    var spacingEm = spacingAfter / 100.0;
                    yield return new KeyValuePair<string, string>("margin-bottom", FormattableString.Invariant($"{spacingEm:0.00}em"));
                    
                }
                else if (spacingBetweenLines.After() is { } after)
                {
                    // An After of 120 gives "6.00pt".
                    var spacingPt = after / 20.0;
                    yield return new KeyValuePair<string, string>("margin-bottom", FormattableString.Invariant($"{spacingPt:0.00}pt"));  
                }
            }
        }
        
        
    }

    public static IEnumerable<KeyValuePair<string, string>> CssSuppressAutoHyphens(this Paragraph properties)
    {
        var suppressAutoHyphens = properties?.ResolveSuppressAutoHyphens().SuppressAutoHyphens();
        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssSuppressLineNumbers(this Paragraph properties)
    {
        var suppressLineNumbers = properties?.ResolveSuppressLineNumbers().SuppressLineNumbers();
        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssSuppressOverlap(
        this Paragraph properties)
    {
        var suppressOverlap = properties?.ResolveSuppressOverlap()?.SuppressOverlap();
        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTabs(this Paragraph properties)
    {
        var tabs = properties.ResolveTabs();
        yield break;
    }

    /// <summary>
    /// The Open XML TextAlignment element sets the vertical position of characters on a line, which
    /// is why it maps to vertical-align and not to text-align. A pair is emitted only when the
    /// converter returns a non-null CSS value.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssTextAlignment(this Paragraph properties)
    {
        var paragraphAlignment = properties?.ResolveTextAlignment();
        if (paragraphAlignment.TextAlignment() is { } alignment &&
            Converters.VerticalTextAlignmentConverter.ConvertToCss(alignment) is { } css)
            yield return new KeyValuePair<string, string>("vertical-align", css);
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTextBoxTightWrap(this Paragraph properties)
    {
        var textBoxTightWrap = properties?.ResolveTextBoxTightWrap().TextBoxTightWrap();
        yield break;
    }

    /// <summary>
    /// This is not an iterator. It returns the converter's sequence directly, or an empty
    /// collection when no text direction resolves.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssTextDirection(this Paragraph properties)
    {
        if (properties?.ResolveTextDirection().TextDirection() is { } textDirection)
            return Converters.TextDirectionValuesConverter.ConvertToStyles(textDirection);
        return [];
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTopLinePunctuation(this Paragraph properties)
    {
        var topLinePunctuation = properties?.ResolveTopLinePunctuation().TopLinePunctuation();
        yield break;
    }

    /// <summary>
    /// Only an explicit resolved true emits a pair. False, or a setting that resolves nowhere,
    /// yields an empty sequence.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssWidowControl(this Paragraph properties)
    {
        var widowControl = properties?.ResolveWidowControl().WidowControl();
        if (widowControl is true)
            yield return new KeyValuePair<string, string>("break-inside", "avoid-page");
    }

    /// <summary>
    /// Only a resolved false emits overflow-wrap; true or an unresolved value yields nothing.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssWordWrap(this Paragraph properties)
    {
        var wordWrap = properties?.ResolveWordWrap().WordWrap();
        if (wordWrap is false)
            yield return new KeyValuePair<string, string>("overflow-wrap", "break-word");
    }

    /// <summary>
    /// Returns whether the top and bottom margins should be treated as zero because contextual
    /// spacing applies between this paragraph and its neighbours. PreviousSibling&lt;Paragraph&gt;
    /// and NextSibling&lt;Paragraph&gt; skip sibling elements of other types, so a table between
    /// two paragraphs does not stop the comparison.
    /// </summary>
    private static (bool IgnorePreviousSpacing, bool IgnoreNextSpacing) CheckContextualSpacing(this Paragraph paragraph)
    {
        if (paragraph.ParagraphProperties == null)
        {
            // When the paragraph has no properties element, only the document defaults can turn
            // contextual spacing on; any other result, including null, means no margin is
            // suppressed.
            if (paragraph.GetDocumentDefaultParagraphProperties()?.ContextualSpacing?.ContextualSpacing().GetValueOrDefault()
                    is not true)
                return (false, false);

            var styleOfPreviousParagraph = paragraph.PreviousSibling<Paragraph>()?.ParagraphProperties?.Style();
            var styleOfNextParagraph = paragraph.NextSibling<Paragraph>()?.ParagraphProperties?.Style();

            // A missing neighbour also counts as having no style, because the null-conditional
            // chain yields null. So the first paragraph in its container, with contextual spacing
            // on by default, gets margin-top 0.
            var ignorePreviousSpacing = styleOfPreviousParagraph is null;
            var ignoreNextSpacing = styleOfNextParagraph is null;

            return (ignorePreviousSpacing, ignoreNextSpacing);
        }
        else
        {
            // Here the full resolution chain decides whether contextual spacing is on, so a
            // paragraph style or numbering level can enable it as well as direct formatting.
            if (paragraph.ResolveContextualSpacing().ContextualSpacing().GetValueOrDefault() is not true)
                return (false, false);
            var paragraphProperties = paragraph.ParagraphProperties;

            var previousParagraphProperties = paragraph.PreviousSibling<Paragraph>()?.ParagraphProperties;
            var nextParagraphProperties = paragraph.NextSibling<Paragraph>()?.ParagraphProperties;

            // The neighbour's properties may be null when there is no neighbouring paragraph or it
            // has no properties element. The comparison is left entirely to
            // AreReferencingSameStyles.
            var ignorePreviousSpacing =
                OpenXmlElementExtensions.AreReferencingSameStyles(paragraphProperties, previousParagraphProperties);
            var ignoreNextSpacing =
                OpenXmlElementExtensions.AreReferencingSameStyles(paragraphProperties, nextParagraphProperties);

            return (ignorePreviousSpacing, ignoreNextSpacing);
        }
    }


    /// <summary>
    /// Each resolver returns the whole first non-null element it finds, so attributes are never
    /// merged across levels. If direct formatting sets only part of an element, the rest of that
    /// element's values from the style are hidden.
    /// </summary>
    extension(Paragraph p)
    {
        // ResolveNumberingProperties runs twice here: once for the level's previous paragraph
        // properties and once for the level's style. The default paragraph style is used only when
        // the paragraph has no properties element or its properties name no style.
        public AdjustRightIndent? ResolveAdjustRightIndent()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            // The document defaults are reached through the paragraph, so they also apply when
            // the paragraph has no properties element.
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.AdjustRightIndent ??
                numPrevPProps?.AdjustRightIndent ??
                numStyle?.StyleParagraphProperties?.AdjustRightIndent ??
                paraStyle?.StyleParagraphProperties?.AdjustRightIndent ??
                docProperty?.AdjustRightIndent;
        }

        // This uses the same five-level lookup as ResolveAdjustRightIndent. For example, a
        // paragraph without its own AutoSpaceDE whose numbering level sets one gets the numbering
        // level's element, even if the paragraph style also defines one.
        public AutoSpaceDE? ResolveAutoSpaceDE()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.AutoSpaceDE ??
                numPrevPProps?.AutoSpaceDE ??
                numStyle?.StyleParagraphProperties?.AutoSpaceDE ??
                paraStyle?.StyleParagraphProperties?.AutoSpaceDE ??
                docProperty?.AutoSpaceDE;
        }

        public AutoSpaceDN? ResolveAutoSpaceDN()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.AutoSpaceDN ??
                numPrevPProps?.AutoSpaceDN ??
                numStyle?.StyleParagraphProperties?.AutoSpaceDN ??
                paraStyle?.StyleParagraphProperties?.AutoSpaceDN ??
                docProperty?.AutoSpaceDN;
        }

        // The element is taken from the first level that has one, whether its value is true or
        // false. So a direct BiDi set to off still hides a BiDi set to on in the style.
        public BiDi? ResolveBiDi()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.BiDi ??
                numPrevPProps?.BiDi ??
                numStyle?.StyleParagraphProperties?.BiDi ??
                paraStyle?.StyleParagraphProperties?.BiDi ??
                docProperty?.BiDi;
        }

        // Conditional formatting is read only from the paragraph's own properties. A null result
        // means the paragraph itself sets none, with no fallback to styles or defaults.
        public ConditionalFormatStyle? ResolveConditionalFormatStyle()
        {
            var paragraphProperties = p.ParagraphProperties;
            return paragraphProperties?.ConditionalFormatStyle;
        }

        // CheckContextualSpacing uses this when the paragraph has its own properties element, so a
        // style or numbering level can switch on margin collapsing.
        public ContextualSpacing? ResolveContextualSpacing()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.ContextualSpacing ??
                numPrevPProps?.ContextualSpacing ??
                numStyle?.StyleParagraphProperties?.ContextualSpacing ??
                paraStyle?.StyleParagraphProperties?.ContextualSpacing ??
                docProperty?.ContextualSpacing;
        }

        // Like the conditional format style, the div id is taken only from direct paragraph
        // properties, with no inheritance.
        public DivId? ResolveDivId()
        {
            var paragraphProperties = p.ParagraphProperties;
            return paragraphProperties?.DivId;
        }

        public FrameProperties? ResolveFrameProperties()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.FrameProperties ??
                numPrevPProps?.FrameProperties ??
                numStyle?.StyleParagraphProperties?.FrameProperties ??
                paraStyle?.StyleParagraphProperties?.FrameProperties ??
                docProperty?.FrameProperties;
        }

        // Because the whole Indentation element is taken from one level, a direct Indentation that
        // sets only Left hides a Hanging value from the paragraph style, and the hanging indent
        // then counts as unset.
        public Indentation? ResolveIndentation()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.Indentation ??
                numPrevPProps?.Indentation ??
                numStyle?.StyleParagraphProperties?.Indentation ??
                paraStyle?.StyleParagraphProperties?.Indentation ??
                docProperty?.Indentation;
        }

        // The resolution order matches the other chained resolvers. Direct justification wins over
        // the numbering level's previous paragraph properties, which win over the numbering style,
        // the paragraph style and the document defaults.
        public Justification? ResolveJustification()
        {
            var paragraphProperties = p.ParagraphProperties;
            var numPrevPProps = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;
            var numStyle = p.ResolveNumberingProperties().Level()?.Style();
            var paraStyle = paragraphProperties?.Style() ?? p.DefaultParagraphStyle();
            var docProperty = p.GetDocumentDefaultParagraphProperties();

            return
                paragraphProperties?.Justification ??
                numPrevPProps?.Justification ??
                numStyle?.StyleParagraphProperties?.Justification ??
                paraStyle?.StyleParagraphProperties?.Justification ??
                docProperty?.Justification;
        }
    }
}
