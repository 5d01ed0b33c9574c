/*
 * Reads a connector's drawing id, or null when any level of its non-visual properties is missing.
 */
using DocumentFormat.OpenXml.Presentation;

namespace Cydevex.Documents.Pptx.Extensions;

public static class ConnectionShapeExtensions
{
    public static uint? Id(this ConnectionShape shape)
    {
        return shape.NonVisualConnectionShapeProperties?.NonVisualDrawingProperties?.Id?.Value;
    }
}
