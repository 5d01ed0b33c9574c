/*
 * Shape shared by parsed NCC body entries: XHTML output plus Href resolved against BaseUri.
 */
namespace Cydevex.Documents.DAISY2.NCC;

public interface INccNavigation : IXhtmlSerializer
{
    Uri BaseUri { get; }
    string? Id { get; }
    string? Class { get; }
    string? Href { get; }
    string? Name { get; }
    Uri Reference => new Uri(BaseUri, Href);
}
