/*
 * Reads animation iteration settings from a time node. GetIterateOption prefers an absolute time
 * over a percentage and returns None with a null value when neither applies.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.Documents.Pptx.Types;

namespace Cydevex.Documents.Pptx.Extensions;

public static class CommonTimeNodeExtensions
{
    public static bool IsIterate(this CommonTimeNode commonTimeNode)
    {
        return commonTimeNode.Iterate is not null;
    }

    public static (IterateOption Option, int? Val) GetIterateOption(this CommonTimeNode commonTimeNode)
    {
        // An absolute value that is missing or is not an integer becomes null here, so a
        // non-numeric absolute time falls through to the percentage check.
        int? timeAbsoluteVal = SafeParseInt(commonTimeNode.Iterate?.TimeAbsolute?.Val?.Value);
        if (timeAbsoluteVal is not null)
        {
            return (IterateOption.Absolute, timeAbsoluteVal.Value);
        }

        if (commonTimeNode?.Iterate?.TimePercentage?.Val?.Value is { } tp)
        {
            return (IterateOption.Percentage, tp);
        }

        return (IterateOption.None, null);
    }

    private static int? SafeParseInt(string? x)
    {
        if (x is null)
        {
            return null;
        }

        return int.TryParse(x, out int value) ? value : null;
    }
}
