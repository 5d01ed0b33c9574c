/*
 * Extension methods for Open XML elements. They find ancestors by type, walk children in reverse,
 * read section properties (w:sectPr) and turn page size, margins, columns and text direction into
 * CSS declarations for a page container. GenerateContainerCss ties the CSS helpers together and
 * merges their output into one dictionary keyed by CSS property name. The column readers turn a
 * missing or unset attribute into null. On top of them, IsEqualWidth decides whether CountColumns
 * trusts the count attribute or counts the explicit column children. None of the methods keeps
 * state or changes the element tree.
 */
using Cydevex.Documents.Docx.Converters;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Ancestors yields the nearest ancestor first, so FirstOrDefault picks the closest enclosing
    /// TAncestor. If there is none, it throws ArgumentException with the method name as message and
    /// "element" as parameter name.
    /// </summary>
    public static TAncestor BottomAncestor<TAncestor>(this DocumentFormat.OpenXml.OpenXmlElement element)
        where TAncestor : DocumentFormat.OpenXml.OpenXmlElement =>
        element.Ancestors<TAncestor>().FirstOrDefault() ?? throw new ArgumentException(nameof(BottomAncestor), nameof(element));

    /// <summary>
    /// Same nearest-ancestor lookup as BottomAncestor, but returns null instead of throwing when no
    /// ancestor of that type exists.
    /// </summary>
    public static TAncestor? BottomAncestorOrDefault<TAncestor>(this DocumentFormat.OpenXml.OpenXmlElement element)
        where TAncestor : DocumentFormat.OpenXml.OpenXmlElement =>
        element.Ancestors<TAncestor>().FirstOrDefault();

    /// <summary>
    /// LastOrDefault over the ancestor sequence picks the outermost enclosing TAncestor. For a
    /// paragraph inside a nested table, TopAncestor&lt;Table&gt; returns the outer table and
    /// BottomAncestor&lt;Table&gt; the inner one.
    /// </summary>
    public static TAncestor TopAncestor<TAncestor>(this DocumentFormat.OpenXml.OpenXmlElement element)
        where TAncestor : DocumentFormat.OpenXml.OpenXmlElement =>
        element.Ancestors<TAncestor>().LastOrDefault() ?? throw new ArgumentException(nameof(TopAncestor), nameof(element));

    public static TAncestor? TopAncestorOrDefault<TAncestor>(this DocumentFormat.OpenXml.OpenXmlElement element)
        where TAncestor : DocumentFormat.OpenXml.OpenXmlElement =>
        element.Ancestors<TAncestor>().LastOrDefault();

    /// <summary>
    /// Lazily yields direct children from last to first by following PreviousSibling, without
    /// building a reversed list. An element with no children yields nothing.
    /// </summary>
    public static IEnumerable<DocumentFormat.OpenXml.OpenXmlElement> ReadChildrenReverse(this DocumentFormat.OpenXml.OpenXmlElement x)
    {
        if (x.LastChild is null)
            yield break;

        yield return x.LastChild;

        // The walk starts from LastChild, which was already yielded above, so each child appears
        // exactly once.
        DocumentFormat.OpenXml.OpenXmlElement? current = x.LastChild;
        while (current?.PreviousSibling() is {} previous)
        {
            yield return previous;
            current = previous;
        }
    }

    /// <summary>
    /// Text direction entries come first, then columns, then size. Entries are deduplicated by key
    /// before ToDictionary, so a key produced by two helpers does not make ToDictionary throw.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GenerateContainerCss(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sProp) =>
        CssTextDirection(sProp)
            .Concat(CssColumnContainer(sProp))
            .Concat(CssSize(sProp))
            .Distinct(x => x.Key)
            .ToDictionary(x => x.Key, x => x.Value);

    /// <summary>
    /// True when a BiDi element exists and its Val is absent, unset or true, following the on/off
    /// rule that a bare element means on. A missing BiDi element gives false.
    /// </summary>
    public static bool IsBiDi(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        BiDi(sectionProperties) is { Val: null or { HasValue: false } or { Value: true } };

    /// <summary>
    /// True only when a TextDirection element exists with a set Val that is one of the listed
    /// values. A missing element, a missing or unset Val, or any other direction gives false.
    /// </summary>
    public static bool IsVertical(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        TextDirection(sectionProperties) is {
                Val: {
                    HasValue: true,
                    Value: DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.BottomToTopLeftToRight
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.LefttoRightTopToBottomRotated
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomRightToLeftRotated
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomLeftToRightRotated
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomRightToLeft
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomRightToLeft2010
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.BottomToTopLeftToRight2010
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.LeftToRightTopToBottomRotated2010
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomRightToLeftRotated2010
                        or DocumentFormat.OpenXml.Wordprocessing.TextDirectionValues.TopToBottomLeftToRightRotated2010
                    }
            };

    /// <summary>
    /// This and the next accessors return the first child of the given type and propagate null when
    /// the section properties are null.
    /// </summary>
    public static DocumentFormat.OpenXml.Wordprocessing.BiDi? BiDi(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        sectionProperties?.Elements<DocumentFormat.OpenXml.Wordprocessing.BiDi>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.Columns? Columns(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        sectionProperties?.Elements<DocumentFormat.OpenXml.Wordprocessing.Columns>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageMargin? PageMargin(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        sectionProperties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageMargin>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageBorders? PageBorders(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        sectionProperties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageBorders>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.TextDirection? TextDirection(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties) =>
        sectionProperties?.Elements<DocumentFormat.OpenXml.Wordprocessing.TextDirection>().FirstOrDefault();

    /// <summary>
    /// Returns an empty sequence when there is no TextDirection element or it yields no value.
    /// Otherwise the CSS pairs come from TextDirectionValuesConverter.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssTextDirection(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties)
    {
        if (sectionProperties.TextDirection() is not { } tDir || tDir.TextDirection() is not { } value)
            return [];

        return TextDirectionValuesConverter.ConvertToStyles(value);
    }

    /// <summary>
    /// Emits nothing when the section has no Columns element. A single column adds no declarations
    /// because one column is the normal flow.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssColumnContainer(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties)
    {
        if (sectionProperties.Columns() is not { } columns)
            yield break;

        // CountColumns is 0 for a missing definition, so only two or more columns produce
        // column-count. For example, three equal columns give "column-count: 3".
        if (columns.CountColumns() is var count and > 1)
            yield return new KeyValuePair<string, string>("column-count", count.ToString());

        // The separator line is added only when the attribute is explicitly true. Absent or unset
        // counts as no rule.
        if (columns.Separator() is true)
            yield return new KeyValuePair<string, string>("column-rule", "1px solid black");
    }

    /// <summary>
    /// Converts section margins and page size from twips (1440 per inch) into inch-based CSS for
    /// the content box. The box's horizontal margins are set to auto, which centres it.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> CssSize(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties sectionProperties)
    {
        var margin = sectionProperties.ResolvePageMargin();
        var pageSize = sectionProperties.ResolvePageSize();
        // Each missing margin falls back to one inch (1440 twips). A missing page width falls back
        // to 11 inches (15840 twips).
        var marginLeft = margin.Left() ?? 1 * 1440;
        var marginRight = margin.Right() ?? 1 * 1440;
        var marginTop = margin.Top() ?? 1 * 1440;
        var marginBottom = margin.Bottom() ?? 1 * 1440;
        var width = pageSize.Width() ?? 11 * 1440;
        // The height default is computed but not used in any emitted declaration. The container
        // height is always "auto".
        var height = pageSize.Height() ?? 8.5 * 1440;

        // Worked example: an 8.5 in page is 12240 twips wide. With 1440-twip left and right
        // margins, 12240 − 1440 − 1440 = 9360 twips, which becomes "6.50in" below.
        var contentWidth = width - marginLeft - marginRight;

        const double TwipsPerInch = 1440.0;

        // These are the canonical "physical" CSS sizes (like Word's in/cm).
        double contentWidthCss = contentWidth / TwipsPerInch; // content width in inches
        double margTCss = marginTop / TwipsPerInch;
        double margBCss = marginBottom / TwipsPerInch;

        // Invariant formatting keeps '.' as the decimal separator whatever the current culture, so
        // the CSS stays valid. Values are rounded to two decimals.
        yield return new KeyValuePair<string, string>("width", FormattableString.Invariant($"{contentWidthCss:0.00}in"));
        yield return new KeyValuePair<string, string>("height", "auto");
        yield return new KeyValuePair<string, string>("margin-left", "auto");
        yield return new KeyValuePair<string, string>("margin-right", "auto");
        // Only top and bottom margins carry the page margins, in inches. A 1440-twip top margin
        // yields "1.00in".
        yield return new KeyValuePair<string, string>("margin-top", FormattableString.Invariant($"{margTCss:0.00}in"));
        yield return new KeyValuePair<string, string>("margin-bottom", FormattableString.Invariant($"{margBCss:0.00}in"));
        yield break;
    }

    /// <summary>
    /// The Resolve accessors behave like the unprefixed ones but accept a null receiver and return
    /// null for it. Each returns only the first matching child.
    /// </summary>
    public static DocumentFormat.OpenXml.Wordprocessing.BiDi? ResolveBiDi(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.BiDi>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.Columns? ResolveColumns(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.Columns>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.DocGrid? ResolveDocGrid(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.DocGrid>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.EndnoteProperties? ResolveEndnoteProperties(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.EndnoteProperties>().FirstOrDefault();

    /// <summary>
    /// A section may hold several footer references, one per type. Only the first in document order
    /// is returned.
    /// </summary>
    public static DocumentFormat.OpenXml.Wordprocessing.FooterReference? ResolveFooterReference(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.FooterReference>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Office2013.Word.FootnoteColumns? ResolveFootnoteColumns(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Office2013.Word.FootnoteColumns>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.FootnoteProperties? ResolveFootnoteProperties(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.FootnoteProperties>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.FormProtection? ResolveFormProtection(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.FormProtection>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.GutterOnRight? ResolveGutterOnRight(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.GutterOnRight>().FirstOrDefault();

    /// <summary>
    /// As with footers, only the first header reference in document order is returned, even when
    /// default, first-page and even-page headers are all present.
    /// </summary>
    public static DocumentFormat.OpenXml.Wordprocessing.HeaderReference? ResolveHeaderReference(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.HeaderReference>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.LineNumberType? ResolveLineNumberType(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.LineNumberType>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.NoEndnote? ResolveNoEndnote(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.NoEndnote>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageBorders? ResolvePageBorders(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageBorders>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageMargin? ResolvePageMargin(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageMargin>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageNumberType? ResolvePageNumberType(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageNumberType>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PageSize? ResolvePageSize(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PageSize>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PaperSource? ResolvePaperSource(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PaperSource>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.PrinterSettingsReference? ResolvePrinterSettingsReference(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.PrinterSettingsReference>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.SectionPropertiesChange? ResolveSectionPropertiesChange(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.SectionPropertiesChange>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.SectionType? ResolveSectionType(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.SectionType>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.TextDirection? ResolveTextDirection(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.TextDirection>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.TitlePage? ResolveTitlePage(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.TitlePage>().FirstOrDefault();

    public static DocumentFormat.OpenXml.Wordprocessing.VerticalTextAlignmentOnPage? ResolveVerticalTextAlignmentOnPage(this DocumentFormat.OpenXml.Wordprocessing.SectionProperties? properties) =>
        properties?.Elements<DocumentFormat.OpenXml.Wordprocessing.VerticalTextAlignmentOnPage>().FirstOrDefault();

    /// <summary>
    /// Reads the BiDi flag with on/off semantics: null when the element is absent, true when Val is
    /// missing or unset, otherwise Val's value.
    /// </summary>
    public static bool? BiDi(this DocumentFormat.OpenXml.Wordprocessing.BiDi? e)
    {
        if (e is null)
            return null;

        if (e.Val is null)
            return true;

        return e.Val.HasValue ? e.Val.Value : true;
    }

    /// <summary>
    /// An explicit equalWidth attribute decides the result. Without it, equal width is inferred
    /// only when a column count is given and no Column children exist.
    /// </summary>
    public static bool IsEqualWidth(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns)
    {
        if (columns is null)
            return false;

        if (columns.EqualWidth() is { } equal)
            return equal;

        if (columns.ColumnCount() is not { } count)
            return false;

        // With defaultCount at 0, the check passes only when there are no Column children and the
        // count is positive. For example, num=2 with no w:col gives true, while num=2 with two
        // w:col children, or num=0, gives false.
        const int defaultCount = 0;
        var actualChildCount = columns.Elements<DocumentFormat.OpenXml.Wordprocessing.Column>().Count();
        if (actualChildCount <= defaultCount && (count > actualChildCount))
            return true;

        return false;
    }

    /// <summary>
    /// Gives 0 for a missing definition. For equal-width columns the count attribute is used, and 0
    /// if it is absent. Otherwise the explicit Column children are counted, so equalWidth=false
    /// with three w:col children gives 3.
    /// </summary>
    public static int CountColumns(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns)
    {
        if (columns is null)
            return 0;

        const short defaultColumnCount = 0;
        if (columns.IsEqualWidth())
            return columns.ColumnCount() is {} value ? value : defaultColumnCount;

        return columns.Elements<DocumentFormat.OpenXml.Wordprocessing.Column>().Count();
    }

    /// <summary>
    /// The attribute readers here collapse both a missing attribute and one present without a value
    /// to null, so callers need only check for null.
    /// </summary>
    public static bool? EqualWidth(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns) =>
        columns?.EqualWidth is null ? null : columns.EqualWidth.HasValue ? columns.EqualWidth.Value : null;

    public static short? ColumnCount(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns) =>
        columns?.ColumnCount is null ? null : columns.ColumnCount.HasValue ? columns.ColumnCount.Value : null;

    public static bool? Separator(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns) =>
        columns?.Separator is null ? null : columns.Separator.HasValue ? columns.Separator.Value : null;

    /// <summary>
    /// Space is held as a string attribute. A value that int.TryParse rejects gives null, the same
    /// as a missing one.
    /// </summary>
    public static int? Space(this DocumentFormat.OpenXml.Wordprocessing.Columns? columns) =>
        columns?.Space is null ? null : columns.Space is { HasValue: true } v && int.TryParse(v.Value, out var value) ? value : null;

    /// <summary>
    /// Enumerates the explicit Column definitions and gives an empty sequence when the Columns
    /// element is null, so callers can iterate without a null check.
    /// </summary>
    public static IEnumerable<DocumentFormat.OpenXml.Wordprocessing.Column> Columns(
        this DocumentFormat.OpenXml.Wordprocessing.Columns? columns) =>
        columns?.Elements<DocumentFormat.OpenXml.Wordprocessing.Column>() ?? [];

    /// <summary>
    /// A column's width is read from its string attribute. A missing, unset or non-numeric value
    /// gives null.
    /// </summary>
    public static int? Width(this DocumentFormat.OpenXml.Wordprocessing.Column? column) =>
        column?.Width is null ? null : column.Width is { HasValue: true } v && int.TryParse(v.Value, out var value) ? value : null;
}
