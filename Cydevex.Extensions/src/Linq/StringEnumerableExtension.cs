/*
 * Thin wrappers over string.Join for string sequences; a null separator, as in the parameterless
 * overload, joins the items with nothing between them.
 */
namespace Cydevex.Extensions.Linq;

public static class StringEnumerableExtension
{
    public static string JoinString(this IEnumerable<string> self, char separator)
    {
        return string.Join(separator, self);
    }

    public static string JoinString(this IEnumerable<string> self, string? separator)
    {
        return string.Join(separator, self);
    }

    public static string JoinString(this IEnumerable<string> self)
    {
        return string.Join(null, self);
    }
}
