/*
 * Reads a picture's drawing id and its embedded image relationship id, each null when any nested
 * element is absent.
 */
using DocumentFormat.OpenXml.Presentation;

namespace Cydevex.Documents.Pptx.Extensions;

public static class PictureExtension
{
    public static uint? Id(this Picture picture)
    {
        return picture.NonVisualPictureProperties?.NonVisualDrawingProperties?.Id?.Value;
    }

    public static string? GetImageRefId(this Picture picture)
    {
        return picture.BlipFill?.Blip?.Embed?.Value;
    }
}
