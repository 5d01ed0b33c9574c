/*
 * Reads a content part's drawing id, or null when any nested non-visual property is absent.
 */
using DocumentFormat.OpenXml.Presentation;

namespace Cydevex.Documents.Pptx.Extensions;

public static class ContentPartExtensions
{
    public static uint? Id(this ContentPart contentPart)
    {
        return contentPart.NonVisualContentPartProperties?.NonVisualDrawingProperties?.Id?.Value;
    }
}
