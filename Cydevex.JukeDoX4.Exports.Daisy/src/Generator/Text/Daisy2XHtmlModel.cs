/*
 * Builds one XHTML text document as a tree of element models and then writes it to disk. Each Add
 * method creates an XElement whose id is its tag's local name plus a counter shared by all element
 * kinds. The new element is attached under the parent's children container, or kept in a top-level
 * list when the parent is null. Generate creates the document, adds a utf-8 charset and an
 * optional CSS link, and appends the top-level roots to the body in the order they were added.
 */
using System.IO;
using System.Xml.Linq;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Text;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;

public sealed class Daisy2XHtmlModel(Uri uri, LanguageTag language)
{
    /// <summary>
    /// Holds only the models added without a parent; nested models reach the output through their
    /// ancestor's element.
    /// </summary>
    private readonly List<Daisy2XhtmlElementModel> _list = new();

    public Uri Uri { get; } = uri;

    public LanguageTag Language { get; } = language;

    /// <summary>
    /// Pre-incremented before each use, so generated id suffixes run 1, 2, 3 across every element
    /// kind. A paragraph, then a span, then another paragraph get suffixes 1, 2 and 3.
    /// </summary>
    private int Index { get; set; }

    public Daisy2XhtmlElementModel AddHeading(Daisy2XhtmlElementModel? parent, int level, string content, string? id = null, string? @class = null, string? style = null)
    {
        // Level is zero-based: 0 maps to H1 and 5 to H6. Any other value, negatives included,
        // falls back to H1.
        var name = level switch
        {
            0 => XhtmlTagNames.H1,
            1 => XhtmlTagNames.H2,
            2 => XhtmlTagNames.H3,
            3 => XhtmlTagNames.H4,
            4 => XhtmlTagNames.H5,
            5 => XhtmlTagNames.H6,
            _ => XhtmlTagNames.H1,
        };
        // A caller-supplied id is used as given and does not advance the counter. It is not
        // checked against other ids.
        id ??= $"{name.LocalName}-{++Index}";

        var root = new XElement(name, content);
        root.SetAttributeValue(XhtmlAttributeNames.Id, id);

        if (@class is not null)
        {
            root.SetAttributeValue(XhtmlAttributeNames.Class, @class);
        }
        if (style is not null)
        {
            root.SetAttributeValue(XhtmlAttributeNames.Style, style);
        }
        
        // For a heading, the element placed in the tree and the element that receives children are
        // the same.
        var item = new Daisy2XhtmlElementModel(root, root, Uri, id);
        return Add(parent, item);
    }

    public Daisy2XhtmlElementModel AddChapter(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.Div;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    public Daisy2XhtmlElementModel AddParagraph(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.P;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    public Daisy2XhtmlElementModel AddSpan(Daisy2XhtmlElementModel? parent, string content)
    {
        var elm = AddSpan(parent);
        AddText(elm, content);
        return elm;
    }

    public Daisy2XhtmlElementModel AddBreak(Daisy2XhtmlElementModel? parent)
    {
        return AddBreakElement(parent);
    }

    public Daisy2XhtmlElementModel AddTable(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.Table;
        var id = $"{name.LocalName}-{++Index}";
        // The wrapper div has no id and becomes the root placed in the parent or body.
        var topDiv = new XElement(XhtmlTagNames.Div, new XAttribute(XhtmlAttributeNames.Class, "table-scroll-wrapper"));
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        topDiv.Add(elm);
        // The table, not the wrapper, is the children container, so captions and rows added to
        // this model land inside the table.
        var item = new Daisy2XhtmlElementModel(topDiv, elm, Uri, id);
        return Add(parent, item);
    }

    /// <summary>
    /// The caption goes into the parent's children container, which for an AddTable model is the
    /// table element itself.
    /// </summary>
    public Daisy2XhtmlElementModel AddTableCaption(Daisy2XhtmlElementModel parent, string content)
    {
        var name = XhtmlTagNames.Caption;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id), content);
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    public Daisy2XhtmlElementModel AddTableRow(Daisy2XhtmlElementModel parent)
    {
        var name = XhtmlTagNames.Tr;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    public Daisy2XhtmlElementModel AddTableCell(Daisy2XhtmlElementModel parent, string content)
    {
        var elm = AddTableCellElement(parent);
        AddText(elm, content);
        return elm;
    }

    /// <summary>
    /// Null or empty text leaves the element unchanged.
    /// </summary>
    public Daisy2XhtmlElementModel AddText(Daisy2XhtmlElementModel element, string text)
    {
        if (text.IsNullOrEmpty())
        {
            return element;
        }

        // Line endings are normalized to CRLF and the splitter pieces are kept. "a\nb" becomes
        // text "a", a br, then text "b". These br elements get no id and do not advance the
        // counter, unlike AddBreak.
        foreach (string s in text.NormalizeNewLine(NewLine.Crlf).SplitIncludeSplitter("\r\n"))
        {
            if (s == "\r\n")
            {
                element.ChildrenContainer.Add(new XElement(XhtmlTagNames.Br));
            }
            else
            {
                element.ChildrenContainer.Add(new XText(s));
            }
        }

        return element;
    }

    public async Task Generate(DirectoryPath saveFolder, Uri? css, CancellationToken cancellationToken)
    {
        // Trimming the leading slash keeps Path.Combine from treating the URI path as rooted and
        // dropping the save folder.
        string path = System.IO.Path.Combine((string)saveFolder, Uri.LocalPath.TrimStart('/'));
        var document = XHtmlDocument.Create(Language);

        XElement head = XHtmlDocument.EnsureHead(document);
        head.Add(XHtmlElement.MetaCharset("utf-8"));

        if (css is not null)
        {
            // The href is relative to this document's URI, so a stylesheet in the same folder is
            // linked by its file name alone.
            head.Add(XHtmlElement.CssLink(Uri.MakeRelativeUri(css).ToString()));
        }

        XElement body = XHtmlDocument.EnsureBody(document);

        foreach (Daisy2XhtmlElementModel item in _list)
        {
            body.Add(item.RootElement);
        }

        // File.Create overwrites an existing file and needs the target directory to exist already.
        await using FileStream stream = File.Create(path);
        await document.SaveAsync(stream, SaveOptions.None, cancellationToken);
    }

    private Daisy2XhtmlElementModel Add(Daisy2XhtmlElementModel? parent, Daisy2XhtmlElementModel elementModel)
    {
        if (parent is not null)
        {
            parent.ChildrenContainer.Add(elementModel.RootElement);
            return elementModel;
        }

        _list.Add(elementModel);
        return elementModel;
    }

    private Daisy2XhtmlElementModel AddSpan(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.Span;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    /// <summary>
    /// Unlike the line breaks made by AddText, this br gets an id and consumes a counter value.
    /// </summary>
    private Daisy2XhtmlElementModel AddBreakElement(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.Br;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }

    private Daisy2XhtmlElementModel AddTableCellElement(Daisy2XhtmlElementModel? parent)
    {
        var name = XhtmlTagNames.Td;
        var id = $"{name.LocalName}-{++Index}";
        var elm = new XElement(name, new XAttribute(XhtmlAttributeNames.Id, id));
        var item = new Daisy2XhtmlElementModel(elm, elm, Uri, id);
        return Add(parent, item);
    }
}
