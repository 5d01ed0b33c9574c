/*
 * Works out the effective run formatting of a Word run and walks OpenXml element trees. Each
 * Calculated* method asks three sources in a fixed order and returns the first element that is
 * present, or null. The sources are the run's own RunProperties, then the StyleRunProperties of
 * the style that Style() yields (or of DefaultRunStyle() when that is null), then the run
 * properties from GetDocumentDefaultRunProperties(). The two DepthFirstSearch overloads enumerate
 * descendants lazily with an explicit stack and let a predicate prune subtrees. The
 * FirstDescendant pair return the first descendant of a type, either throwing or giving null when
 * there is none.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Returns the Border element that applies to the run. Presence alone decides: the first source
    /// holding a Border element wins, whatever its attributes say. The element is returned whole
    /// rather than merged with lower levels, so a run border that sets only a colour hides a style
    /// border's width. Example: with no border on the run, one on its style and another in the
    /// document defaults, the style's border is returned. Every call repeats the style and default
    /// lookups; nothing is cached.
    /// </summary>
    public static Border? CalculatedBorder(this RunProperties? properties)
    {
        // With null properties Style() is not called and style starts as null.
        var style = properties is not null ? properties.Style() : null;
        // Runs whenever Style() gave null, and also when properties is null, in which case the
        // extension is invoked on a null receiver. Only the returned style's StyleRunProperties
        // are read below, and this method follows no further style chain.
        style ??= properties.DefaultRunStyle();
        // Document defaults are looked up only from a non-null run, so for a null run the result
        // can come from the fallback style alone.
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        // The leading null only starts the ?? chain and the ! operators only silence nullable
        // warnings; neither changes the value. The operand order is the precedence order, run
        // first and document defaults last.
        var result = null
            ?? properties?.Border!
            ?? style?.StyleRunProperties?.Border!
            ?? baseStyle?.Border!;
        // Null means none of the three levels holds the element.
        return result;
    }

    /// <summary>
    /// Same three-level lookup as CalculatedBorder. A Caps element whose value turns caps off still
    /// stops the search, so an explicit off on the run overrides caps set on the style.
    /// </summary>
    public static Caps? CalculatedCaps(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Caps!
            ?? style?.StyleRunProperties?.Caps!
            ?? baseStyle?.Caps!;
        return result;
    }

    /// <summary>
    /// Same lookup for the horizontal text scale element; its percentage value is neither read nor
    /// checked here.
    /// </summary>
    public static CharacterScale? CalculatedCharacterScale(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.CharacterScale!
            ?? style?.StyleRunProperties?.CharacterScale!
            ?? baseStyle?.CharacterScale!;
        return result;
    }

    /// <summary>
    /// Returns the Color element as found; a theme colour reference inside it is not turned into a
    /// concrete colour by this method.
    /// </summary>
    public static Color? CalculatedColor(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Color!
            ?? style?.StyleRunProperties?.Color!
            ?? baseStyle?.Color!;
        return result;
    }

    /// <summary>
    /// DoubleStrike and Strike are resolved independently, so each may come from a different level.
    /// </summary>
    public static DoubleStrike? CalculatedDoubleStrike(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.DoubleStrike!
            ?? style?.StyleRunProperties?.DoubleStrike!
            ?? baseStyle?.DoubleStrike!;
        return result;
    }

    public static EastAsianLayout? CalculatedEastAsianLayout(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.EastAsianLayout!
            ?? style?.StyleRunProperties?.EastAsianLayout!
            ?? baseStyle?.EastAsianLayout!;
        return result;
    }

    /// <summary>
    /// Emboss and Imprint are separate lookups; nothing here prevents both from being found.
    /// </summary>
    public static Emboss? CalculatedEmboss(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Emboss!
            ?? style?.StyleRunProperties?.Emboss!
            ?? baseStyle?.Emboss!;
        return result;
    }

    public static Emphasis? CalculatedEmphasis(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Emphasis!
            ?? style?.StyleRunProperties?.Emphasis!
            ?? baseStyle?.Emphasis!;
        return result;
    }

    public static FitText? CalculatedFitText(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.FitText!
            ?? style?.StyleRunProperties?.FitText!
            ?? baseStyle?.FitText!;
        return result;
    }

    /// <summary>
    /// FontSize holds half-points in OOXML, so a value of 24 found on the style means 12 pt.
    /// FontSizeComplexScript is a separate lookup and never falls back to this result.
    /// </summary>
    public static FontSize? CalculatedFontSize(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.FontSize!
            ?? style?.StyleRunProperties?.FontSize!
            ?? baseStyle?.FontSize!;
        return result;
    }

    public static FontSizeComplexScript? CalculatedFontSizeComplexScript(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.FontSizeComplexScript!
            ?? style?.StyleRunProperties?.FontSizeComplexScript!
            ?? baseStyle?.FontSizeComplexScript!;
        return result;
    }

    public static Imprint? CalculatedImprint(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Imprint!
            ?? style?.StyleRunProperties?.Imprint!
            ?? baseStyle?.Imprint!;
        return result;
    }

    /// <summary>
    /// Italic and ItalicComplexScript below are resolved on their own, so a run can be italic for
    /// one kind of script and not the other.
    /// </summary>
    public static Italic? CalculatedItalic(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Italic!
            ?? style?.StyleRunProperties?.Italic!
            ?? baseStyle?.Italic!;
        return result;
    }

    public static ItalicComplexScript? CalculatedItalicComplexScript(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.ItalicComplexScript!
            ?? style?.StyleRunProperties?.ItalicComplexScript!
            ?? baseStyle?.ItalicComplexScript!;
        return result;
    }

    /// <summary>
    /// Kern is also in half-points; the element is returned without its threshold being read.
    /// </summary>
    public static Kern? CalculatedKern(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Kern!
            ?? style?.StyleRunProperties?.Kern!
            ?? baseStyle?.Kern!;
        return result;
    }

    /// <summary>
    /// Returned whole: a run Languages element that sets only one language attribute hides the
    /// other attributes of the style's element.
    /// </summary>
    public static Languages? CalculatedLanguages(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Languages!
            ?? style?.StyleRunProperties?.Languages!
            ?? baseStyle?.Languages!;
        return result;
    }

    public static Outline? CalculatedOutline(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Outline!
            ?? style?.StyleRunProperties?.Outline!
            ?? baseStyle?.Outline!;
        return result;
    }

    /// <summary>
    /// Position gives the vertical raise or lower in half-points; a negative value lowers the text.
    /// </summary>
    public static Position? CalculatedPosition(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Position!
            ?? style?.StyleRunProperties?.Position!
            ?? baseStyle?.Position!;
        return result;
    }

    /// <summary>
    /// RunFonts carries separate font slots (ASCII, high ANSI, East Asian, complex script), and
    /// because the whole element is chosen, a run element that fills one slot hides every slot the
    /// style or defaults fill.
    /// </summary>
    public static RunFonts? CalculatedRunFonts(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.RunFonts!
            ?? style?.StyleRunProperties?.RunFonts!
            ?? baseStyle?.RunFonts!;
        return result;
    }

    public static Shading? CalculatedShading(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Shading!
            ?? style?.StyleRunProperties?.Shading!
            ?? baseStyle?.Shading!;
        return result;
    }

    public static Shadow? CalculatedShadow(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Shadow!
            ?? style?.StyleRunProperties?.Shadow!
            ?? baseStyle?.Shadow!;
        return result;
    }

    /// <summary>
    /// SmallCaps and Caps are separate lookups, so both can be present at once.
    /// </summary>
    public static SmallCaps? CalculatedSmallCaps(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.SmallCaps!
            ?? style?.StyleRunProperties?.SmallCaps!
            ?? baseStyle?.SmallCaps!;
        return result;
    }

    public static SnapToGrid? CalculatedSnapToGrid(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.SnapToGrid!
            ?? style?.StyleRunProperties?.SnapToGrid!
            ?? baseStyle?.SnapToGrid!;
        return result;
    }

    /// <summary>
    /// Spacing is the character spacing adjustment in twentieths of a point, so a value of 20
    /// widens by 1 pt.
    /// </summary>
    public static Spacing? CalculatedSpacing(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Spacing!
            ?? style?.StyleRunProperties?.Spacing!
            ?? baseStyle?.Spacing!;
        return result;
    }

    public static SpecVanish? CalculatedSpecVanish(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.SpecVanish!
            ?? style?.StyleRunProperties?.SpecVanish!
            ?? baseStyle?.SpecVanish!;
        return result;
    }

    public static Strike? CalculatedStrike(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Strike!
            ?? style?.StyleRunProperties?.Strike!
            ?? baseStyle?.Strike!;
        return result;
    }

    public static TextEffect? CalculatedTextEffect(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.TextEffect!
            ?? style?.StyleRunProperties?.TextEffect!
            ?? baseStyle?.TextEffect!;
        return result;
    }

    /// <summary>
    /// An Underline whose value is none still counts as present, so it removes an underline coming
    /// from the style or defaults.
    /// </summary>
    public static Underline? CalculatedUnderline(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Underline!
            ?? style?.StyleRunProperties?.Underline!
            ?? baseStyle?.Underline!;
        return result;
    }

    /// <summary>
    /// Vanish hides the run's text; as with the other toggles, its presence, not its value, ends
    /// the search.
    /// </summary>
    public static Vanish? CalculatedVanish(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.Vanish!
            ?? style?.StyleRunProperties?.Vanish!
            ?? baseStyle?.Vanish!;
        return result;
    }

    /// <summary>
    /// This element carries superscript, subscript or baseline, resolved by the same three-level
    /// order.
    /// </summary>
    public static VerticalTextAlignment? CalculatedVerticalTextAlignment(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.VerticalTextAlignment!
            ?? style?.StyleRunProperties?.VerticalTextAlignment!
            ?? baseStyle?.VerticalTextAlignment!;
        return result;
    }

    public static WebHidden? CalculatedWebHidden(this RunProperties? properties)
    {
        var style = properties is not null ? properties.Style() : null;
        style ??= properties.DefaultRunStyle();
        var baseStyle = properties is not null ? properties.GetDocumentDefaultRunProperties() : null;
        var result = null
            ?? properties?.WebHidden!
            ?? style?.StyleRunProperties?.WebHidden!
            ?? baseStyle?.WebHidden!;
        return result;
    }

    /// <summary>
    /// Yields every descendant of element in pre-order, never element itself. It does not descend
    /// into an element for which stop returns true, though that element is itself yielded. Example:
    /// with stop being e is Table on a body, each table is yielded but none of its rows or cells.
    /// </summary>
    public static IEnumerable<OpenXmlElement> DepthFirstSearch(this OpenXmlElement element, Predicate<OpenXmlElement> stop)
    {
        // An explicit stack keeps deep trees from growing the call stack.
        var stack = new Stack<OpenXmlElement>();

        // Items pushed last are popped first, so siblings are visited in the reverse of the order
        // ReadChildrenReverse yields them. A sequence that gives the last child first therefore
        // produces document order.
        foreach (var item in element.ReadChildrenReverse())
        {
            stack.Push(item);
        }

        while (stack.Count > 0)
        {
            var elem = stack.Pop();

            // The iterator is lazy: nothing runs until enumeration, and elem's children are read
            // only after the caller resumes. Changes made to elem's children during that pause are
            // therefore seen.
            yield return elem;

            // stop is tested after the yield, which is why stopped elements still appear in the
            // output.
            if (!stop(elem))
            {
                foreach (var item in elem.ReadChildrenReverse())
                {
                    stack.Push(item);
                }
            }
        }
    }

    /// <summary>
    /// filter only chooses what is yielded and stop only chooses where to descend. They are
    /// independent, so an element rejected by filter may still have its subtree searched. Example:
    /// filter being e is Run and stop being e is Table yields every run in the tree except those
    /// inside tables.
    /// </summary>
    public static IEnumerable<OpenXmlElement> DepthFirstSearch(this OpenXmlElement element, Predicate<OpenXmlElement> filter, Predicate<OpenXmlElement> stop)
    {
        var stack = new Stack<OpenXmlElement>();

        foreach (var item in element.ReadChildrenReverse())
        {
            stack.Push(item);
        }

        while (stack.Count > 0)
        {
            var elem = stack.Pop();

            if (filter(elem))
            {
                yield return elem;
            }

            // Checked for every popped element, whether or not filter accepted it.
            if (!stop(elem))
            {
                foreach (var item in elem.ReadChildrenReverse())
                {
                    stack.Push(item);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first TDescendant in the document order used by the OpenXml SDK's Descendants;
    /// FirstOrDefault stops the scan at the first match.
    /// </summary>
    public static TDescendant FirstDescendant<TDescendant>(this OpenXmlElement element)
        where TDescendant : OpenXmlElement
    {
        var result = element.Descendants<TDescendant>().FirstOrDefault();
        if (result is not null)
        {
            return result;
        }

        // Thrown when no descendant of the type exists, with the method name as the message and
        // "element" as the parameter name.
        throw new ArgumentException(nameof(FirstDescendant), nameof(element));
    }

    /// <summary>
    /// Same search as FirstDescendant, but it gives null instead of throwing; because TDescendant
    /// is a reference type, default is null.
    /// </summary>
    public static TDescendant? FirstDescendantOrDefault<TDescendant>(this OpenXmlElement element)
        where TDescendant : OpenXmlElement
    {
        var result = element.Descendants<TDescendant>().FirstOrDefault();
        if (result is not null)
        {
            return result;
        }

        return default;
    }
}
