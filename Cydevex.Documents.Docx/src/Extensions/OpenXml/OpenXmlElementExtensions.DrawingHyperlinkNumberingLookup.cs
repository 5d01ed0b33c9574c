/*
 * Read-only extension helpers that pull values out of WordprocessingML drawing, hyperlink and
 * numbering elements; most return null when an element, attribute or match is absent. The size and
 * position helpers read EMU attributes and convert them to points through LengthUtility.EmuToPt,
 * or map alignment text and relative-from attributes onto enums. The hyperlink helpers read the
 * anchor and location attributes, or look up the relationship by id in the main document part. The
 * numbering helpers form a chain: numbering properties give an instance id, the instance gives its
 * abstract definition, and Levels merges the abstract's levels with the instance's overrides,
 * which Level uses after first trying linked styles. Each call recomputes its result from the
 * document tree, with nothing cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Converters;
using Cydevex.Extensions;
using WPExtents = DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent;
using WPOffset = DocumentFormat.OpenXml.Drawing.Offset;
using Picture = DocumentFormat.OpenXml.Drawing.Pictures.Picture;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties;
using ShapeProperties = DocumentFormat.OpenXml.Office2010.Word.DrawingShape.ShapeProperties;
using Hyperlink = DocumentFormat.OpenXml.Wordprocessing.Hyperlink;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Returns the simple position's X coordinate in points, or null when the element or its X
    /// attribute is missing.
    /// </summary>
    public static double? XInPt(
        this SimplePosition simplePosition
    )
    {
        if (simplePosition?.X == null)
        {
            return default;
        }

        // The attribute object can exist without a parsed value, in which case the result is also
        // null rather than zero.
        if (simplePosition.X.HasValue)
        {
            return LengthUtility.EmuToPt(
                simplePosition.X.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Y counterpart of XInPt, with the same null rules and the same EMU-to-point conversion.
    /// </summary>
    public static double? YInPt(
        this SimplePosition simplePosition
    )
    {
        if (simplePosition?.Y == null)
        {
            return default;
        }

        if (simplePosition.Y.HasValue)
        {
            return LengthUtility.EmuToPt(
                simplePosition.Y.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Unwraps the relativeFrom attribute of a horizontal position, or returns null when the
    /// element or attribute is missing or has no value.
    /// </summary>
    public static HorizontalRelativePositionValues? RelativeFrom(
        this HorizontalPosition horizontalPosition
    )
    {
        if (horizontalPosition == null)
        {
            return default;
        }

        if (horizontalPosition.RelativeFrom == null)
        {
            return default;
        }

        if (horizontalPosition.RelativeFrom.HasValue)
        {
            return horizontalPosition.RelativeFrom.Value;
        }

        return default;
    }

    /// <summary>
    /// Maps the alignment element's text to HorizontalPositionAlignment by case-insensitive
    /// comparison, so "Center" and "CENTER" both give Center; any other word gives null.
    /// </summary>
    public static HorizontalPositionAlignment? HorizontalAlignment(
        this HorizontalAlignment horizontalAlignment
    )
    {
        if (horizontalAlignment == null)
        {
            return default;
        }

        var innerText = horizontalAlignment.Text;

        if (innerText.Equals(
                "center",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return HorizontalPositionAlignment.Center;
        }

        if (innerText.Equals(
                "inside",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return HorizontalPositionAlignment.Inside;
        }

        if (innerText.Equals(
                "left",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return HorizontalPositionAlignment.Left;
        }

        if (innerText.Equals(
                "outside",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return HorizontalPositionAlignment.Outside;
        }

        if (innerText.Equals(
                "right",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return HorizontalPositionAlignment.Right;
        }

        return default;
    }

    /// <summary>
    /// Vertical counterpart of the horizontal RelativeFrom: null unless the element carries a
    /// relativeFrom attribute with a value.
    /// </summary>
    public static VerticalRelativePositionValues? RelativeFrom(
        this VerticalPosition verticalPosition
    )
    {
        if (verticalPosition == null)
        {
            return default;
        }

        if (verticalPosition.RelativeFrom == null)
        {
            return default;
        }

        if (verticalPosition.RelativeFrom.HasValue)
        {
            return verticalPosition.RelativeFrom.Value;
        }

        return default;
    }

    /// <summary>
    /// Maps the vertical alignment text case-insensitively to bottom, center, inside, outside or
    /// top; text outside those five words gives null.
    /// </summary>
    public static VerticalPositionAlignment? VerticalAlignment(
        this VerticalAlignment verticalAlignment
    )
    {
        if (verticalAlignment == null)
        {
            return default;
        }

        var innerText = verticalAlignment.Text;

        if (innerText.Equals(
                "bottom",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return VerticalPositionAlignment.Bottom;
        }

        if (innerText.Equals(
                "center",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return VerticalPositionAlignment.Center;
        }

        if (innerText.Equals(
                "inside",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return VerticalPositionAlignment.Inside;
        }

        if (innerText.Equals(
                "outside",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return VerticalPositionAlignment.Outside;
        }

        if (innerText.Equals(
                "top",
                StringComparison.InvariantCultureIgnoreCase
            ))
        {
            return VerticalPositionAlignment.Top;
        }

        return default;
    }

    /// <summary>
    /// Parses the offset element's text as a raw integer length, so "-914400" gives -914400; an
    /// absent element or text that is not a whole number gives null.
    /// </summary>
    public static long? Length(
        this PositionOffset positionOffset
    )
    {
        if (positionOffset == null)
        {
            return default;
        }

        var text = positionOffset.Text;

        return long.TryParse(
            text,
            out var result
        )
            ? result
            : default;
    }

    /// <summary>
    /// Converts the parsed offset to points; a null length stays null instead of being turned into
    /// zero.
    /// </summary>
    public static double? LengthInPt(
        this PositionOffset positionOffset
    )
    {
        var length = positionOffset.Length();

        if (length == null)
        {
            return default;
        }

        return length.GetValueOrDefault()
            .Pipe(
                x => LengthUtility.EmuToPt(x)
            );
    }

    /// <summary>
    /// Maps each axis to a single AbsoluteRelativePositionValues and returns whichever of the two
    /// has the larger underlying integer, so the enum's declaration order decides the result when
    /// the axes disagree.
    /// </summary>
    public static AbsoluteRelativePositionValues CalcRelativePosition(
        this HorizontalRelativePositionValues horizontalRelativePositionValues,
        VerticalRelativePositionValues verticalRelativePositionValues
    )
    {
        AbsoluteRelativePositionValues absoluteRelativePositionValues;

        // Character maps to Run and Column to Column, while every margin variant and Page map to
        // Page; values not listed fall back to Run.
        if (horizontalRelativePositionValues == HorizontalRelativePositionValues.Character)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Run;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.Column)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Column;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.InsideMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.LeftMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.Margin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.OutsideMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.Page)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (horizontalRelativePositionValues == HorizontalRelativePositionValues.RightMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Run;
        }

        // The horizontal result is kept here because the same variable is then reused for the
        // vertical mapping.
        var hAbsoluteRelativePositionValues = absoluteRelativePositionValues;

        // Line maps to Run and Paragraph to Paragraph, while every margin variant and Page map to
        // Page; unlisted values fall back to Run.
        if (verticalRelativePositionValues == VerticalRelativePositionValues.BottomMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.InsideMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.Line)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Run;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.Margin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.OutsideMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.Page)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.Paragraph)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Paragraph;
        }
        else if (verticalRelativePositionValues == VerticalRelativePositionValues.TopMargin)
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Page;
        }
        else
        {
            absoluteRelativePositionValues = AbsoluteRelativePositionValues.Run;
        }

        var vAbsoluteRelativePositionValues = absoluteRelativePositionValues;

        // Comparing the integer values means, for example, that a Page horizontal value with a
        // Line vertical value yields whichever of Page and Run is declared later.
        return (AbsoluteRelativePositionValues)Math.Max(
            (int)hAbsoluteRelativePositionValues,
            (int)vAbsoluteRelativePositionValues
        );
    }

    /// <summary>
    /// Width of an inline or anchored drawing's extent in points, read from its cx attribute; null
    /// when the extent or cx is absent.
    /// </summary>
    public static double? WidthInPt(
        this WPExtents extent
    )
    {
        if (extent?.Cx == null)
        {
            return default;
        }

        if (extent.Cx.HasValue)
        {
            return LengthUtility.EmuToPt(
                extent.Cx.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Height from the cy attribute of the same extent, with the same null rules as WidthInPt.
    /// </summary>
    public static double? HeightInPt(
        this WPExtents extent
    )
    {
        if (extent?.Cy == null)
        {
            return default;
        }

        if (extent.Cy.HasValue)
        {
            return LengthUtility.EmuToPt(
                extent.Cy.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Returns the image reference inside the picture's blip fill, or null when the picture has no
    /// blip fill.
    /// </summary>
    public static Blip? Blip(
        this Picture picture
    )
    {
        return picture.BlipFill?.Blip;
    }

    /// <summary>
    /// Relationship id of an embedded image, returned as a string only when the embed attribute
    /// holds a value.
    /// </summary>
    public static string? Embed(
        this Blip blip
    )
    {
        return blip.Embed is { HasValue: true }
            ? blip.Embed
            : default;
    }

    /// <summary>
    /// Relationship id of an externally linked image; null when the link attribute is absent or
    /// empty of value.
    /// </summary>
    public static string? Link(
        this Blip blip
    )
    {
        return blip.Link is { HasValue: true, Value: not null }
            ? blip.Link
            : default;
    }

    /// <summary>
    /// Each of the next three helpers returns its attribute's text only when the attribute exists
    /// and has a non-null value, else null.
    /// </summary>
    public static string? Name(
        this NonVisualDrawingProperties nonVisualDrawingProperties
    )
    {
        if (nonVisualDrawingProperties?.Name == null)
        {
            return default;
        }

        return nonVisualDrawingProperties.Name is { HasValue: true, Value: not null }
            ? nonVisualDrawingProperties.Name
            : default;
    }

    public static string? Title(
        this NonVisualDrawingProperties nonVisualDrawingProperties
    )
    {
        if (nonVisualDrawingProperties?.Title == null)
        {
            return default;
        }

        return nonVisualDrawingProperties.Title is { HasValue: true, Value: not null }
            ? nonVisualDrawingProperties.Title
            : default;
    }

    public static string? Description(
        this NonVisualDrawingProperties nonVisualDrawingProperties
    )
    {
        if (nonVisualDrawingProperties?.Description == null)
        {
            return default;
        }

        return nonVisualDrawingProperties.Description is { HasValue: true, Value: not null }
            ? nonVisualDrawingProperties.Description
            : default;
    }

    /// <summary>
    /// Unwraps the hidden flag; null means the attribute was not written, which callers can tell
    /// apart from an explicit false.
    /// </summary>
    public static bool? Hidden(
        this NonVisualDrawingProperties nonVisualDrawingProperties
    )
    {
        if (nonVisualDrawingProperties?.Hidden == null)
        {
            return default;
        }

        if (nonVisualDrawingProperties.Hidden.HasValue)
        {
            return nonVisualDrawingProperties.Hidden.Value;
        }

        return default;
    }

    public static void PictureLocks(
        NonVisualPictureDrawingProperties nonVisualPictureDrawingProperties
    )
    {
        _ = nonVisualPictureDrawingProperties.PictureLocks;
    }

    /// <summary>
    /// Returns the first direct child of this type on the shape, or null when the shape has none;
    /// deeper descendants are not searched.
    /// </summary>
    public static TextBoxInfo2? TextBoxInfo2(
        this WordprocessingShape wsp
    )
    {
        return wsp.Elements<TextBoxInfo2>()
            .FirstOrDefault();
    }

    /// <summary>
    /// Same first-direct-child lookup for the shape's properties element.
    /// </summary>
    public static ShapeProperties? ShapeProperties(
        this WordprocessingShape wsp
    )
    {
        return wsp.Elements<ShapeProperties>()
            .FirstOrDefault();
    }

    /// <summary>
    /// Overload for the drawing-level Extents element, converting cx to points exactly as the
    /// wordprocessing extent overload does.
    /// </summary>
    public static double? WidthInPt(
        this Extents extent
    )
    {
        if (extent?.Cx == null)
        {
            return default;
        }

        if (extent.Cx.HasValue)
        {
            return LengthUtility.EmuToPt(
                extent.Cx.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Overload for the drawing-level Extents element, converting cy to points.
    /// </summary>
    public static double? HeightInPt(
        this Extents extent
    )
    {
        if (extent?.Cy == null)
        {
            return default;
        }

        if (extent.Cy.HasValue)
        {
            return LengthUtility.EmuToPt(
                extent.Cy.Value
            );
        }

        return default;
    }

    /// <summary>
    /// Returns the offset's X attribute as a double without conversion, so the value stays in the
    /// attribute's own units rather than points, unlike the size helpers above.
    /// </summary>
    public static double? OffsetX(
        this WPOffset offset
    )
    {
        if (offset?.X == null)
        {
            return default;
        }

        if (offset.X.HasValue)
        {
            return offset.X.Value;
        }

        return default;
    }

    /// <summary>
    /// Returns the Y attribute the same way as OffsetX, also without unit conversion.
    /// </summary>
    public static double? OffsetY(
        this WPOffset offset
    )
    {
        if (offset?.Y == null)
        {
            return default;
        }

        if (offset.Y.HasValue)
        {
            return offset.Y.Value;
        }

        return default;
    }

    /// <summary>
    /// Returns the bookmark name the hyperlink targets, or null at each missing step: no hyperlink,
    /// no anchor attribute, or no value.
    /// </summary>
    public static string? Anchor(
        this Hyperlink hyperlink
    )
    {
        if (hyperlink == null)
        {
            return default;
        }

        if (hyperlink.Anchor == null)
        {
            return default;
        }

        if (!hyperlink.Anchor.HasValue)
        {
            return default;
        }

        return hyperlink.Anchor.Value ?? default;
    }

    /// <summary>
    /// Returns the docLocation attribute text using the same step-by-step null checks as Anchor.
    /// </summary>
    public static string? DocLocation(
        this Hyperlink hyperlink
    )
    {
        if (hyperlink == null)
        {
            return default;
        }

        if (hyperlink.DocLocation == null)
        {
            return default;
        }

        if (!hyperlink.DocLocation.HasValue)
        {
            return default;
        }

        return hyperlink.DocLocation.Value ?? default;
    }

    /// <summary>
    /// Resolves the hyperlink's relationship id to its HyperlinkRelationship in the main document
    /// part; a missing id, missing main part or unmatched id each give null.
    /// </summary>
    public static HyperlinkRelationship? Relationship(
        this Hyperlink hyperlink
    )
    {
        if (hyperlink == null)
        {
            return default;
        }

        if (hyperlink.Id == null)
        {
            return default;
        }

        if (!hyperlink.Id.HasValue)
        {
            return default;
        }

        var id = hyperlink.Id.Value;

        var mainDocumentPart = hyperlink.GetMainDocumentPart();

        if (mainDocumentPart == null)
        {
            return default;
        }

        // The first relationship with an equal id is used, so a duplicate id resolves to the
        // earlier entry.
        var r = mainDocumentPart.HyperlinkRelationships.FirstOrDefault(x => x.Id == id);

        if (r == null)
        {
            return default;
        }

        return r;
    }
    
    /// <summary>
    /// Finds the numbering instance these paragraph numbering properties point to, looked up in the
    /// numbering definitions part.
    /// </summary>
    public static NumberingInstance? NumberingInstance(
        this NumberingProperties numbering
    )
    {
        if (numbering == null)
        {
            return default;
        }

        var part = numbering.NumberingDefinitionsPart();

        if (part?.Numbering == null)
        {
            return default;
        }

        // The two nested calls reduce the properties to a nullable integer instance id; null stops
        // the lookup.
        var instanceId = NumberingId(NumberingId(numbering));

        if (instanceId == null)
        {
            return default;
        }

        return part.Numbering.NumberingInstance(instanceId.Value);
    }

    /// <summary>
    /// Resolves the effective Level for a paragraph's numbering. A style linked through the
    /// abstract definition takes priority over the instance's own levels: NumberingStyleLink is
    /// tried first, then StyleLink. When either style has numbering properties leading to another
    /// abstract definition, the level is taken from that style's instance, using the style's level
    /// reference or else the one on this element. Each missing link in the chain returns null.
    /// </summary>
    public static Level? Level(
        this NumberingProperties numbering
    )
    {
        if (numbering == null)
        {
            return default;
        }

        var part = numbering.NumberingDefinitionsPart();

        if (part?.Numbering == null)
        {
            return default;
        }

        var instanceId = NumberingId(NumberingId(numbering));

        if (instanceId == null)
        {
            return default;
        }

        // The level reference is required as well; properties with an instance id but no level
        // reference give no level.
        var levelId = NumberingLevelReference(NumberingLevelReference(numbering));

        if (levelId == null)
        {
            return default;
        }

        var instance = part.Numbering.NumberingInstance(instanceId.Value);

        if (instance == null)
        {
            return default;
        }

        var abstract_ = instance.AbstractNum();

        if (abstract_ == null)
        {
            return default;
        }

        // A style reached through NumberingStyleLink is used whenever it carries numbering
        // properties, without checking where they lead.
        var numberingStyleLink_style = abstract_.NumberingStyleLink.Resolve();

        if (numberingStyleLink_style?.StyleParagraphProperties?.NumberingProperties != null)
        {
            return LinkedStyleLevel(numberingStyleLink_style.StyleParagraphProperties.NumberingProperties, levelId.Value);
        }

        var styleLink_style = abstract_.StyleLink.Resolve();

        // The StyleLink style is skipped when its numbering leads back to this same abstract
        // definition (compared by reference), so the instance's own levels and overrides apply
        // instead.
        if (styleLink_style?.StyleParagraphProperties?.NumberingProperties != null
            && styleLink_style.StyleParagraphProperties.NumberingProperties.NumberingInstance()?.AbstractNum() != abstract_)
        {
            return LinkedStyleLevel(styleLink_style.StyleParagraphProperties.NumberingProperties, levelId.Value);
        }

        // Falls back to the instance's own levels, overrides included, only when neither linked
        // style supplies numbering properties leading elsewhere.
        return instance.Level(levelId.Value);
    }

    /// <summary>
    /// Takes the level from the style's own numbering instance; the style's level reference wins,
    /// and the paragraph's level is used only when the style has none, so a style without ilvl and
    /// a paragraph at level 2 give level 2 of the style's instance.
    /// </summary>
    private static Level? LinkedStyleLevel(
        NumberingProperties styleNumbering,
        int                 levelId
    )
    {
        var styleLevelId = NumberingLevelReference(NumberingLevelReference(styleNumbering));

        return styleNumbering.NumberingInstance()?.Level(styleLevelId ?? levelId);
    }

    /// <summary>
    /// Returns the first num element whose numId equals id; instances without a numId are skipped,
    /// and with duplicate ids the earlier one in document order wins.
    /// </summary>
    public static NumberingInstance? NumberingInstance(
        this Numbering numbering,
        int             id
    )
    {
        return numbering.Elements<NumberingInstance>()
            .FirstOrDefault(
                x =>
                {
                    var instanceId = x.NumberId();

                    if (instanceId == null)
                    {
                        return false;
                    }

                    return instanceId == id;
                }
            );
    }

    /// <summary>
    /// Returns the first abstract numbering definition with the given abstract id; definitions
    /// without an id never match.
    /// </summary>
    public static AbstractNum? AbstractNum(
        this Numbering numbering,
        int             id
    )
    {
        return numbering.Elements<AbstractNum>()
            .FirstOrDefault(
                x =>
                {
                    var abstractNumberId = AbstractNumberId(x);

                    if (abstractNumberId == null)
                    {
                        return false;
                    }

                    return abstractNumberId == id;
                }
            );
    }

    /// <summary>
    /// Follows the instance's abstract reference to its definition; it needs the instance to sit
    /// directly under a Numbering element, so a detached instance gives null.
    /// </summary>
    public static AbstractNum? AbstractNum(
        this NumberingInstance instance
    )
    {
        var instanceId = AbstractNumId(instance);

        if (instanceId == null)
        {
            return default;
        }

        if (instance.Parent is not Numbering numbering)
        {
            return default;
        }

        return numbering.AbstractNum(instanceId.Value);
    }

    /// <summary>
    /// Returns only direct level override children, in document order.
    /// </summary>
    public static IEnumerable<LevelOverride> LevelOverride(
        this NumberingInstance instance
    )
    {
        return instance.Elements<LevelOverride>();
    }

    /// <summary>
    /// Builds a fresh dictionary on each call, keyed by level index, from the abstract definition's
    /// levels and then replaces entries with override levels; without an abstract definition the
    /// result is empty.
    /// </summary>
    public static IReadOnlyDictionary<int, Level> Levels(
        this NumberingInstance instance
    )
    {
        var abstract_ = instance.AbstractNum();

        if (abstract_ == null)
        {
            return new Dictionary<int, Level>();
        }

        // Levels without an index are dropped; two levels sharing one index make ToDictionary
        // throw ArgumentException.
        var properties = abstract_.Levels()
            .Where(
                x => x.LevelIndex != null
            )
            .ToDictionary(
                x => x.LevelIndex!.Value,
                x => x
            );

        // Overrides are applied in document order, so when two override the same index, the later
        // one's level is kept.
        foreach (var instance_levelOverride in instance.LevelOverride()
                     .Where(
                         x => x.LevelIndex != null
                     ))
        {
            var levelId = LevelIndex(instance_levelOverride);

            if (levelId == null)
            {
                continue;
            }

            // An override can only replace a level the abstract definition already has; it never
            // adds a new index.
            if (!properties.ContainsKey(levelId.Value))
            {
                continue;
            }

            // An override carrying no level element, such as one with only a start override,
            // leaves the abstract level in place.
            if (instance_levelOverride.Level == null)
            {
                continue;
            }

            properties[levelId.Value] = instance_levelOverride.Level;
        }

        return properties;
    }

    /// <summary>
    /// Looks up one level by index from the merged view, returning null when that index is absent.
    /// </summary>
    public static Level? Level(
        this NumberingInstance instance,
        int                    id
    )
    {
        var properties = instance.Levels();

        if (!properties.ContainsKey(id))
        {
            return default;
        }

        return properties[id];
    }

    /// <summary>
    /// Returns the instance's numId attribute as an integer, or null when the attribute is missing
    /// or has no value.
    /// </summary>
    public static int? NumberId(
        this NumberingInstance numberingInstance
    )
    {
        if (numberingInstance.NumberID == null)
        {
            return default;
        }

        if (numberingInstance.NumberID.HasValue)
        {
            return numberingInstance.NumberID.Value;
        }

        return default;
    }
}
