/*
 * Defines the alignment options for horizontal and vertical positioning, and the element a
 * position can be measured from. Each member carries a lowercase Description string naming the
 * option. Declaration order sets the underlying numbers, so reordering members changes their
 * integer values.
 */
using System.ComponentModel;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public enum HorizontalPositionAlignment
{
    [Description("center")] Center,
    [Description("inside")] Inside,
    [Description("left")] Left,
    [Description("outside")] Outside,
    [Description("right")] Right,
}

public enum VerticalPositionAlignment
{
    [Description("bottom")] Bottom,
    [Description("center")] Center,
    [Description("inside")] Inside,
    [Description("outside")] Outside,
    [Description("top")] Top,
}
/// <summary>
/// The reference frames grow from run to paragraph, column and page; each Description gives the
/// lowercase name.
/// </summary>
public enum AbsoluteRelativePositionValues
{
    [Description("run")] Run,
    [Description("paragraph")] Paragraph,
    [Description("column")] Column,
    [Description("page")] Page,
}
