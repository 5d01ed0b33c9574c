/*
 * Expands a Word emphasis mark into the CSS declarations that draw it, yielded lazily as
 * property/value pairs. Most marks give one text-emphasis pair, UnderDot also gives a position,
 * and any other value yields nothing.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

public static class EmphasisMarkConverter
{
    public static IEnumerable<KeyValuePair<string, string>> ConvertToCss(
        this EmphasisMarkValues emphasisMarkValues)
    {
        if (emphasisMarkValues == EmphasisMarkValues.None)
        {
            yield return new KeyValuePair<string, string>("text-emphasis", "none");
        }
        else if (emphasisMarkValues == EmphasisMarkValues.Dot)
        {
            yield return new KeyValuePair<string, string>("text-emphasis", "dot");
        }
        else if (emphasisMarkValues == EmphasisMarkValues.Comma)
        {
            // The comma mark has no CSS keyword, so it is emitted as a quoted string to use the
            // character itself.
            yield return new KeyValuePair<string, string>("text-emphasis", "','");
        }
        else if (emphasisMarkValues == EmphasisMarkValues.Circle)
        {
            yield return new KeyValuePair<string, string>("text-emphasis", "circle");
        }
        else if (emphasisMarkValues == EmphasisMarkValues.UnderDot)
        {
            yield return new KeyValuePair<string, string>("text-emphasis", "dot");

            // Places the dots below horizontal text, and on the right side for vertical text.
            yield return new KeyValuePair<string, string>("text-emphasis-position", "under right");
        }
    }

}
