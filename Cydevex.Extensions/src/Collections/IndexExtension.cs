/*
 * Formats an Index as prefix, value and suffix; the prefix appears only for from-end indices such
 * as ^3.
 */
namespace Cydevex.Extensions.Collections;

public static class IndexExtension
{
    public static string GetDescription(this Index index, string suffix = "", string fromEndPrefix = "最後から")
    {
        string fromEnd = index.IsFromEnd ? fromEndPrefix : "";
        return $"{fromEnd}{index.Value}{suffix}";
    }
}
