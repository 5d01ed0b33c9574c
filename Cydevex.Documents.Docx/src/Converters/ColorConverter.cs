/*
 * Turns Word colour values into CSS colours. Named colours are looked up in a shared table, hex
 * values gain a leading #, and auto resolves to black for text and white for backgrounds. The same
 * table backs both string overloads and the HighlightColorValues overload.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Converters;

internal static class ColorConverter
{
    /// <summary>
    /// Keys use the default case-sensitive comparer, so they must match Word's camel-case names
    /// exactly. none maps to an empty string, which each string converter swaps for a contrasting
    /// colour.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> NamedColors = new Dictionary<string, string>
    {
        { "black", "black" },
        { "blue", "blue" },
        { "cyan", "aqua" },
        { "green", "green" },
        { "magenta", "fuchsia" },
        { "red", "red" },
        { "yellow", "yellow" },
        { "white", "white" },
        { "darkBlue", "#00008B" },
        { "darkCyan", "#008B8B" },
        { "darkGreen", "#006400" },
        { "darkMagenta", "#800080" },
        { "darkRed", "#8B0000" },
        { "darkYellow", "#808000" },
        { "darkGray", "#A9A9A9" },
        { "lightGray", "#D3D3D3" },
        { "none", "" },
    };

    public static string ConvertForeground(string color)
    {
        if (color == "auto")
        {
            color = "black";
        }

        if (NamedColors.ContainsKey(color))
        {
            var c = NamedColors[color];
            // A none value becomes white for text, while ConvertBackground turns it into black.
            return c == "" ? "white" : c;
        }


        // Anything not in the table is treated as a hex RGB value, so 1F497D gives #1F497D.
        return "#" + color;
    }

    public static string ConvertForeground(HighlightColorValues color)
    {
        // None, and any value without an arm, yields null rather than a colour.
        return color switch
        {
            HighlightColorValues.Black => NamedColors["black"],
            HighlightColorValues.Blue => NamedColors["blue"],
            HighlightColorValues.Cyan => NamedColors["cyan"],
            HighlightColorValues.Green => NamedColors["green"],
            HighlightColorValues.Magenta => NamedColors["magenta"],
            HighlightColorValues.Red => NamedColors["red"],
            HighlightColorValues.Yellow => NamedColors["yellow"],
            HighlightColorValues.White => NamedColors["white"],
            HighlightColorValues.DarkBlue => NamedColors["darkBlue"],
            HighlightColorValues.DarkCyan => NamedColors["darkCyan"],
            HighlightColorValues.DarkGreen => NamedColors["darkGreen"],
            HighlightColorValues.DarkMagenta => NamedColors["darkMagenta"],
            HighlightColorValues.DarkRed => NamedColors["darkRed"],
            HighlightColorValues.DarkYellow => NamedColors["darkYellow"],
            HighlightColorValues.DarkGray => NamedColors["darkGray"],
            HighlightColorValues.LightGray => NamedColors["lightGray"],
            HighlightColorValues.None => null,
            _ => null
        };
    }

    public static string ConvertBackground(string color)
    {
        if (color == "auto")
        {
            color = "white";
        }

        if (NamedColors.ContainsKey(color))
        {
            var c = NamedColors[color];
            return c == "" ? "black" : c;
        }

        return "#" + color;
    }
}
