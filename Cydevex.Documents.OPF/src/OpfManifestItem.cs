/*
 * Builds one manifest record from an item element, resolving its href into an absolute URI against
 * the element's base URL.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.OPF;

public sealed record OpfManifestItem(string Id, Uri Href, string MediaType, string[]? Property)
{
  public static OpfManifestItem Parse(IElement element)
  {
    var id = element.GetAttribute("id")!;
    var href = element.GetAttribute("href")!;
    var mediaType = element.GetAttribute("media-type")!;
    var uri = new Uri(element.BaseUrl!, href);
    var property = element.GetAttribute("properties")?.Split(' ');
    return new(id, uri, mediaType, property);
  }
}
