using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.PowerPoint;

namespace Cydevex.Documents.Pptx.Extensions;

public static class OpenXmlCompositeElementExtension
{
    public static IEnumerable<string> GetTextDescendantsPerParagraph(this OpenXmlCompositeElement? e)
    {
        // Null input gives an empty sequence; each paragraph yields one string, empty ones
        // included.
        return e is null
            ? Enumerable.Empty<string>()
            : e.GetDescendantsParagraph().Select(p => p.GetParagraphText());
    }

    public static IEnumerable<Paragraph> GetDescendantsParagraph(this OpenXmlCompositeElement? e)
    {
        return e is null ? Enumerable.Empty<Paragraph>() : e.Descendants<Paragraph>();
    }

    /// <summary>
    /// Extracts the embedded OpenXml media reference id from a given <see cref="OpenXmlCompositeElement"/>.
    /// </summary>
    /// <param name="e">The OpenXml composite element to extract the reference id from. Can be null.</param>
    /// <returns>The reference id of the embedded OpenXml media, or null if not found or the input is null.</returns>
    public static string? GetOpenXmlMediaRefId(this OpenXmlCompositeElement? e)
    {
        // Only the first video in document order is read, through its link attribute.
        return e?.Descendants<VideoFromFile>()?.FirstOrDefault()?.Link?.Value;
    }

    public static string? GetOfficeMediaEmbedRefId(this OpenXmlCompositeElement? e)
    {
        // Only the first media element is read; later ones are never tried.
        return e?.Descendants<Media>()?.FirstOrDefault()?.Embed?.Value;
    }

    public static string? GetOfficeMediaLinkRefId(this OpenXmlCompositeElement? e)
    {
        // Same first-match rule as the embed lookup.
        return e?.Descendants<Media>()?.FirstOrDefault()?.Link?.Value;
    }
}
