/*
 * Holds the working state for converting a Word document into an AngleSharp HTML document. The
 * walk stack starts with the document body, and a leave stack sits beside it for the walker.
 * Output is built beneath one root div, and the Current cursor marks where new elements go. Append
 * and pointer methods move that cursor. CreateElement tags each HTML element with its source
 * element's name, hash code and role, and MoveParentOf and PointLastParagraph later use those tags
 * to find their way back. Generate returns a deep clone, so later changes to the working document
 * do not change documents already produced.
 */
using AngleSharp;
using AngleSharp.Css.Parser;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Extensions;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.Infrastructure;

namespace Cydevex.Documents.Docx.HtmlConversion;

public sealed class HtmlConversionState
    : IWalkerState
{
    public HtmlConversionState(WordprocessingDocument document)
    {
        Stack = [];
        // Seeding the stack with the body makes the body the first element the converter enters.
        Stack.Push(document.GetBody());
        LeaveStack = [];
        // Unknown CSS declarations are kept instead of dropped when styles are parsed.
        var context = BrowsingContext.New(Configuration.Default
            .WithCss(new CssParserOptions { IsIncludingUnknownDeclarations = true })
            .WithXml());
        var parser = new HtmlParser(default(HtmlParserOptions), context);

        // Parsing only a doctype yields an empty document whose body the next line depends on.
        Document = parser.ParseDocument("<!DOCTYPE html>");

        Root = Document.Body!.AppendElement(Document.CreateElement(TagNames.Div));
        Current = Root;

        SectionMapping = new Dictionary<int, IElement>();
        SectionPropertyMapping = new Dictionary<OpenXmlElement, SectionProperties>();
        ImageReaderMemoryCache = new DocxImageReaderMemoryCache(document);
    }

    public IElement Root { get; }

    public IElement Current { get; private set; }

    public Dictionary<int, IElement> SectionMapping { get; }

    public Dictionary<OpenXmlElement, SectionProperties> SectionPropertyMapping { get; }

    public DocxImageReaderMemoryCache ImageReaderMemoryCache { get; }

    private IHtmlDocument Document { get; }

    public Stack<OpenXmlElement> Stack { get; }

    public Stack<(OpenXmlElement parent, OpenXmlElement child)> LeaveStack { get; }

    public IHtmlDocument Generate()
    {
        return (IHtmlDocument)Document.Clone(deep: true);
    }

    public IElement Point(IElement element)
    {
        // Current may only point into this document; any other element raises ArgumentException.
        if (Document.Contains(element) is false)
        {
            throw new ArgumentException("", nameof(element));
        }

        return Current = element;
    }

    public IElement CreateElement(string tagName, OpenXmlElement element, ElementRole role = ElementRole.None)
    {
        var e = Document.CreateElement(tagName);

        // The hash recorded here is what MoveParentOf compares against when it searches for a
        // source element's HTML counterpart.
        e.SetConvertFrom(element.XName);
        e.SetConvertFromHash(element.GetHashCode());
        e.SetRole(role);

        return e;
    }

    public IElement CreateElement(Func<IHtmlDocument, IElement> factory)
    {
        return factory.Invoke(Document);
    }

    public IElement AppendAndMove(IElement element)
    {
        return Current = Current.AppendElement(element);
    }

    public IElement AppendNoMove(IElement element)
    {
        return Current.AppendElement(element);
    }

    public IElement? PointLastParagraph()
    {
        var e = Current;

        // If Current is already a paragraph it is returned without moving.
        if (e.GetRole().Equals(ElementRole.Paragraph))
        {
            return Current;
        }

        // Otherwise the first ancestor with the Paragraph role becomes Current; with none, Current
        // is left unchanged and null is returned.
        var parent = e.GetAncestors()
            .OfType<IElement>()
            .FirstOrDefault(x => x.GetRole().Equals(ElementRole.Paragraph));

        if (parent is not null)
        {
            Current = parent;

            return Current;
        }

        return null;
    }

    public IElement? PointSection(int hash)
    {
        // Looks up the element stored for a section hash and returns it without changing Current;
        // an unknown hash gives null.
        if (SectionMapping.ContainsKey(hash))
        {
            return SectionMapping[hash];
        }

        return null;
    }

    public IElement? MoveParentOf(OpenXmlElement element)
    {
        var targetOpenXmlElementHash = element.GetHashCode();

        // When Current itself was created from the element, the cursor steps up to its parent, or
        // stays put if there is none.
        if (Current.GetConvertFromHash() is { } hash &&
            hash == targetOpenXmlElementHash)
        {
            Current = Current.ParentElement ?? Current;

            return Current;
        }

        // Otherwise the last ancestor carrying the element's hash is chosen and Current moves to
        // that ancestor's parent; with no match, Current is unchanged and null is returned.
        var parent = Current.Ancestors<IElement>()
            .LastOrDefault(x => Equals(x, targetOpenXmlElementHash));

        if (parent is null)
        {
            return null;
        }

        Current = parent.ParentElement ?? Current;

        return Current;
    }

    private static bool Equals(IElement e, int targetOpenXmlElementHash)
    {
        return targetOpenXmlElementHash == e.GetConvertFromHash();
    }

    public double GetSumOfAbsoluteLeftInInches(IElement target)
    {
        var sum = 0d;

        var p = target;
        // Adds GetLeft for the target and each ancestor below Root; Root's own value is excluded.
        // For example, a target with 0.5 inside a div with 1.0 directly under Root sums to 1.5. If
        // Root is never reached, the loop stops at the topmost element.
        while (p != Root)
        {
            sum += p.GetLeft();

            if (p.ParentElement is null)
            {
                break;
            }

            p = p.ParentElement;
        }

        return sum;
    }
}
