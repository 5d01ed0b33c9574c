/*
 * Wraps a shared Daisy2XHtmlModel with a current element so XHTML content can be built by chaining
 * calls. Each Append method asks the model to add a node under Element and returns a new pointer
 * at that node. This pointer stays unchanged, so a caller can keep a parent pointer to add
 * siblings. Every pointer derived this way shares the same model and key.
 */
namespace Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;


/* Daisy2 XHTML Elements */
public sealed record XhtmlFilePointer
{
    public XhtmlFilePointer(Daisy2XHtmlModel model, string key, Daisy2XhtmlElementModel? element = null)
    {
        Model = model;
        Key = key;
        Element = element;
    }

    public Daisy2XHtmlModel Model { get; }

    public string Key { get; }

    /// <summary>
    /// Null by default; whatever it holds is passed to the model unchanged as the parent of the
    /// next added node.
    /// </summary>
    public Daisy2XhtmlElementModel? Element { get; }

    public XhtmlFilePointer AppendTextHeading(int i, string content, string? id = null, string? @class = null, string? style = null)
    {
        var newElement = Model.AddHeading(Element, i, content, id, @class, style);
        // Key is carried over, so each descendant pointer stays tied to the same file key.
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendChapter()
    {
        var newElement = Model.AddChapter(Element);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendParagraph()
    {
        var newElement = Model.AddParagraph(Element);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendSpan(string content)
    {
        var newElement = Model.AddSpan(Element, content);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendTable()
    {
        var newElement = Model.AddTable(Element);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendTableCaption(string content)
    {
        var newElement = Model.AddTableCaption(Element, content);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendTableRow()
    {
        var newElement = Model.AddTableRow(Element);
        return new XhtmlFilePointer(Model, Key, newElement);
    }

    public XhtmlFilePointer AppendTableCell(string content)
    {
        var newElement = Model.AddTableCell(Element, content);
        return new XhtmlFilePointer(Model, Key, newElement);
    }
}
