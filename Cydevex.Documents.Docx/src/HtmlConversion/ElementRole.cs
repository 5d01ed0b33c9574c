/*
 * Lists the roles a converted HTML element can have, with None as the default.
 */
namespace Cydevex.Documents.Docx.HtmlConversion;

public enum ElementRole
{
    None,
    Section,
    ParagraphBorder,
    Paragraph,
    Numbering,
    NumberingItem,
    NumberingSymbol,
    Run,
    Ruby,
    Table,
    TableRow,
    TableCell,
    Image,
    Svg,
}
