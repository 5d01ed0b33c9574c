/*
 * Stores PNG data as a new media part of the presentation package. The part is not linked to any
 * slide, so callers still have to add a relationship to it before it appears.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Extensions;
using ZLogger;
using SlidePart = DocumentFormat.OpenXml.Packaging.SlidePart;
using PresentationDocument = DocumentFormat.OpenXml.Packaging.PresentationDocument;
using File = System.IO.File;

namespace Cydevex.Documents.Pptx.Editing;

public static partial class PresentationDocumentEditingExtensions
{
    public static DocumentFormat.OpenXml.Packaging.MediaDataPart? EmbedPngData(PresentationDocument pptx, Stream png)
    {
        return EmbedMediaData(pptx, "image/png", ".png", png);
    }

    private static DocumentFormat.OpenXml.Packaging.MediaDataPart EmbedMediaData(PresentationDocument pptx, string mime, string extension, Stream stream)
    {
        var mediaPart = pptx.CreateMediaDataPart(mime, extension);
        // FeedData copies the stream's data into the part, so the caller keeps ownership of the
        // stream.
        mediaPart.FeedData(stream);
        return mediaPart;
    }
}
