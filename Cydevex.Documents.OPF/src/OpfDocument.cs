/*
 * Holds the parsed manifest, spine and metadata and answers lookups over them: the title,
 * spine-to-manifest pairs, and where the NCX and navigation documents are.
 */
namespace Cydevex.Documents.OPF;

public sealed record OpfDocument(
  IReadOnlyList<OpfManifestItem> Manifest,
  IReadOnlyList<OpfSpineItem> Spine,
  IReadOnlyList<OpfMetadata> Metadata
)
{
  public string? Title => Metadata.FirstOrDefault(x => x.Name.EndsWith("title"))?.Value;

  public IEnumerable<(OpfSpineItem Item, OpfManifestItem ManifestItem)> SpineHref =>
    Spine.Select(x => (x, Manifest.Single(m => m.Id == x.IdRef)));

  public Uri? Ncx()
  {
    var opfManifestItem = Manifest.FirstOrDefault(x => x.Id == "ncx");
    if (opfManifestItem != null)
    {
      // The ncx item wins if it has the NCX type, then the first item with that type, and
      // otherwise the ncx item regardless of type.
      if (opfManifestItem.MediaType == "application/x-dtbncx+xml")
        return opfManifestItem.Href;

      var item = Manifest.FirstOrDefault(x => x.MediaType == "application/x-dtbncx+xml");
      if (item != null)
        return item.Href;

      return opfManifestItem.Href;
    }

    return default;
  }

  public Uri? Nav()
  {
    // Contains here checks for an exact "nav" token among the split properties.
    var item = Manifest.FirstOrDefault(x => x.Property?.Contains("nav") ?? false);
    if (item != null)
      return item.Href;

    return default;
  }
}
