/*
 * Copies CSS property values into a style declaration, overwriting only keys for which GetProperty
 * returns non-null and skipping the rest.
 */
using AngleSharp.Css.Dom;
using System.Collections.Generic;

namespace Cydevex.Documents.Docx.Extensions;

public static class CssExtensions
{
    public static void Update(this ICssStyleDeclaration style, IReadOnlyDictionary<string, string> styles)
    {
        foreach (var item in styles)
        {
            if (style.GetProperty(item.Key) is not null)
                style.SetProperty(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Same loop as the dictionary overload, for any sequence of key-value pairs.
    /// </summary>
    public static void Update(this ICssStyleDeclaration style, IEnumerable<KeyValuePair<string, string>> styles)
    {
        foreach (var item in styles)
        {
            if (style.GetProperty(item.Key) is not null)
                style.SetProperty(item.Key, item.Value);
        }
    }
}
