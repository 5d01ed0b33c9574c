/*
 * Turns a Word text-direction value into a lazily yielded sequence of CSS property/value pairs.
 * Each branch accepts both the legacy enum member and its 2010 counterpart and treats them
 * identically. Nothing is computed until the caller enumerates, and any value no branch matches
 * yields an empty sequence.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

public static class TextDirectionValuesConverter
{
    public static IEnumerable<KeyValuePair<string, string>> ConvertToStyles(this TextDirectionValues textDirectionValue)
    {
        // Horizontal left-to-right text is the CSS default, so no pairs are produced.
        if (textDirectionValue is TextDirectionValues.LefToRightTopToBottom or TextDirectionValues.LeftToRightTopToBottom2010)
        {
            yield break;
        }

        if (textDirectionValue is TextDirectionValues.TopToBottomRightToLeft or TextDirectionValues.TopToBottomRightToLeft2010)
        {
            yield return new KeyValuePair<string, string>("writing-mode", "vertical-rl");
            yield break;
        }

        // Bottom-to-top text is produced by laying the text out as vertical-rl and then turning it
        // by 180 degrees.
        if (textDirectionValue is TextDirectionValues.BottomToTopLeftToRight or TextDirectionValues.BottomToTopLeftToRight2010)
        {
            yield return new KeyValuePair<string, string>("writing-mode", "vertical-rl");
            yield return new KeyValuePair<string, string>("transform", "rotate(180deg)");
            yield break;
        }

        // This case is the only one that sets transform-origin. Rotating by 270 degrees about the
        // right top corner moves the upright vertical text into place.
        if (textDirectionValue is TextDirectionValues.LefttoRightTopToBottomRotated or TextDirectionValues.LeftToRightTopToBottomRotated2010)
        {
            yield return new KeyValuePair<string, string>("writing-mode", "vertical-rl");
            yield return new KeyValuePair<string, string>("text-orientation", "upright");
            yield return new KeyValuePair<string, string>("transform", "rotate(270deg)");
            yield return new KeyValuePair<string, string>("transform-origin", "right top");
            yield break;
        }

        // The two rotated top-to-bottom cases differ only in writing-mode: vertical-rl here,
        // vertical-lr below. Both use sideways glyphs.
        if (textDirectionValue is TextDirectionValues.TopToBottomLeftToRightRotated or TextDirectionValues.TopToBottomLeftToRightRotated2010)
        {
            yield return new KeyValuePair<string, string>("writing-mode", "vertical-rl");
            yield return new KeyValuePair<string, string>("text-orientation", "sideways");
            yield break;
        }

        if (textDirectionValue is TextDirectionValues.TopToBottomRightToLeftRotated or TextDirectionValues.TopToBottomRightToLeftRotated2010)
        {
            yield return new KeyValuePair<string, string>("writing-mode", "vertical-lr");
            yield return new KeyValuePair<string, string>("text-orientation", "sideways");
            yield break;
        }
    }
}
