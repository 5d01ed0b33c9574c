/*
 * Holds the names of the HTML data attributes placed on converted elements. They record an
 * element's role, the name and hash of its source, its border, its left value, and its numbering
 * level and index.
 */
namespace Cydevex.Documents.Docx.HtmlConversion;

public static class JukeDoX4DataProperties
{
    public const string DataElementRole = "data-jdx4-role";
    public const string DataElementNameConvertFrom = "data-jdx4-convertfrom-name";
    public const string DataElementHashConvertFrom = "data-jdx4-convertfrom-hash";
    public const string DataElementBorder = "data-jdx4-border";
    public const string DataLeft = "data-jdx4-left";
    public const string DataNumberingLevel = "data-jdx4-numbering-level";
    public const string DataNumberingIndex = "data-jdx4-numbering-index";
}
