/*
 * Records for a text document's URI and its items, each tied to a DOM node.
 */
namespace Cydevex.Documents.DAISY2;

public sealed record TextDocument(Uri Uri, TextItem[] Items);

public sealed record TextItem(AngleSharp.Dom.INode Node, string Text, string Id, bool Refferd);
