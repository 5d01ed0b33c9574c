/*
 * Extension helpers over Open XML wordprocessing elements. They build an XPath-style locator,
 * reach the main document part and its style and numbering data from any element, and sort
 * elements into conversion targets. They also inspect drawings (inline or anchored, picture or
 * text box, alternative text) and turn border properties into CSS strings. Most helpers walk up
 * from an element through Parent or Ancestors, or down into its descendants, and return null when
 * a part or attribute is missing. Style lookups go through GetMainDocumentPart, and drawing
 * lookups go through GetLocation, which prefers Inline over Anchor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.Text;

using System;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using Cydevex.Documents.Docx.Converters;
using Cydevex.Documents.Docx.HtmlConversion;
using Cydevex.Extensions;
using Graphic = DocumentFormat.OpenXml.Drawing.Graphic;
using GraphicData = DocumentFormat.OpenXml.Drawing.GraphicData;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties;
using Picture = DocumentFormat.OpenXml.Drawing.Pictures.Picture;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Get XPath of the element.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string XPath( this OpenXmlElement element )
    {
        // Pushing from the element up to the root means the pops below come out root first, so the
        // path is built top-down.
        var ancestors = new Stack<OpenXmlElement>();
        for ( var current = element; current != null; current = current.Parent )
            ancestors.Push( current );

        var pathBuilder = new StringBuilder();
        while ( ancestors.Any() )
        {
            var pop = ancestors.Pop();
            // Each step uses the prefixed name when the element has a prefix, for example "w:p";
            // otherwise it uses the bare local name.
            var localName = pop.Prefix.IsNotNullOrEmpty() ? pop.Prefix + ":" + pop.LocalName : pop.LocalName;
            // The root has no parent and so no siblings to tell apart, and it never gets an index.
            if ( pop.Parent == null )
            {
                pathBuilder.Append( $"/{localName}" );
                continue;
            }

            // Siblings are the parent's direct children with the same XName (namespace plus local
            // name). An index is added only when more than one such child exists, so a lone w:body
            // stays "/w:body".
            var siblings = pop.Parent.Elements().Where( c => c.XName == pop.XName ).ToList();
            if ( siblings.Count < 1 )
                pathBuilder.Append( $"/{localName}" );
            else if ( siblings.Count == 1 ) pathBuilder.Append( $"/{localName}" );
            else if ( siblings.Count > 1 )
            {
                // IndexOf is zero-based and XPath positions are one-based. The second of three w:p
                // children at index 1 becomes "/w:p[2]", which gives paths such as
                // "/w:document/w:body/w:p[2]/w:r".
                var selectedIndex = siblings.IndexOf( pop );
                pathBuilder.Append( $"/{localName}[{selectedIndex + 1}]" );
            }
        }

        return pathBuilder.ToString();
    }

    public static MainDocumentPart? GetMainDocumentPart( this OpenXmlElement element )
    {
        // The Document element is found through TopAncestorOrDefault. The result is null when none
        // is found or when it has no MainDocumentPart, and callers treat that as "no styles
        // available".
        return element.TopAncestorOrDefault<Document>()?.MainDocumentPart;
    }

    public static NumberingDefinitionsPart? NumberingDefinitionsPart( this OpenXmlElement element )
    {
        return element.GetMainDocumentPart()?.NumberingDefinitionsPart;
    }
    
    public static OpenXmlCompositeElement? GetLocation( this Drawing drawing )
    {
        
        // Inline is checked first, so a drawing carrying both an inline and an anchor reports the
        // inline. Null from here makes CreateDrawingKind, GetPicture and GetTextBoxContent treat
        // the drawing as unsupported.
        if ( drawing.Inline is OpenXmlCompositeElement inline ) return inline;
        if ( drawing.Anchor is OpenXmlCompositeElement anchor ) return anchor;
        return default;
    }    
    public static string? GetAlternativeText( this Drawing drawing )
    {
        // Reads the descr attribute of the first DocProperties descendant. The result is null if
        // there is no such element or no attribute.
        return drawing
            .FirstDescendantOrDefault<DocProperties>()?
            .Description?
            .Value;
    }

    public static string? GetName( this Drawing drawing )
    {
        return drawing
            .FirstDescendantOrDefault<DocProperties>()?
            .Name?.Value;
    }
    
    //------------------------------------------------------------------------- 

    public static ParagraphPropertiesBaseStyle? GetDocumentDefaultParagraphProperties( this OpenXmlElement element )
    {
        // Document-wide paragraph defaults come from the styles part's DocDefaults. Any missing
        // link in the chain yields null instead of throwing.
        var mainDocumentPart = element.GetMainDocumentPart();
        if ( mainDocumentPart == null ) return default;
        var stylesPart = mainDocumentPart.StyleDefinitionsPart;
        return stylesPart?
            .Styles?
            .DocDefaults?
            .ParagraphPropertiesDefault?
            .ParagraphPropertiesBaseStyle;
    }

    public static Style? DefaultParagraphStyle( this OpenXmlElement? element )
    {
        if ( element == null ) return default;
        var mainDocumentPart = element.GetMainDocumentPart();
        if ( mainDocumentPart == null ) return default;
        
        var stylesPart = mainDocumentPart.StyleDefinitionsPart;
        var styles = stylesPart?.Styles;
        if ( styles == null ) return default;
        // Only styles with a type attribute whose text is "paragraph" count. LastOrDefault means
        // that when several are flagged default, the last in document order wins. A style whose
        // Default() is null counts as not default.
        return styles
            .Elements<Style>()
            .Where( s => s.Type?.HasValue ?? false )
            .Where( s => s.Type.InnerText == "paragraph" )
            .LastOrDefault( s => s.Default() ?? false );
    }

    //-------------------------------------------------------------------------

    public static RunPropertiesBaseStyle? GetDocumentDefaultRunProperties( this OpenXmlElement element )
    {
        var mainDocumentPart = element.GetMainDocumentPart();
        if ( mainDocumentPart == null ) return default;
        var stylesPart = mainDocumentPart.StyleDefinitionsPart;
        return stylesPart?
            .Styles?
            .DocDefaults?
            .RunPropertiesDefault?
            .RunPropertiesBaseStyle;
    }

    public static Style? DefaultRunStyle( this OpenXmlElement? element )
    {
        if ( element == null ) return default;
        var mainDocumentPart = element.GetMainDocumentPart();
        if ( mainDocumentPart == null ) return default;
        // Same lookup as DefaultParagraphStyle but for character styles. The null check on styles
        // makes the repeated chain below reach Elements only when the styles element exists.
        var styles = mainDocumentPart.StyleDefinitionsPart?.Styles;
        if ( styles == null ) return null;
        return mainDocumentPart
            .StyleDefinitionsPart?
            .Styles?
            .Elements<Style>()
            .Where( s => s.Type?.HasValue ?? false )
            .Where( s => s.Type.InnerText == "character" )
            .LastOrDefault( s => s.Default() ?? false );
    }

    public static Style? DefaultTableStyle( this OpenXmlElement? element )
    {
        if ( element == null ) return default;
        var mainDocumentPart = element.GetMainDocumentPart();
        if ( mainDocumentPart == null ) return default;
        var styles = mainDocumentPart.StyleDefinitionsPart?.Styles;
        if ( styles == null ) return null;
        // Table styles follow the same rule: the last type="table" style flagged default, or null.
        return mainDocumentPart
            .StyleDefinitionsPart?
            .Styles?
            .Elements<Style>()
            .Where( s => s.Type?.HasValue ?? false )
            .Where( s => s.Type.InnerText == "table" )
            .LastOrDefault( s => s.Default() ?? false );
    }


    //-------------------------------------------------------------------------

    public static IEnumerable<OpenXmlElement> GetAllTargetElements( OpenXmlElement root )
    {
        // A plain static method rather than an extension. It differs from EnumerateTarget only in
        // passing a constant false as the second predicate to DepthFirstSearch.
        return DepthFirstSearch( root, x => x.IsTarget(), _ => false );
    }


    /// <summary>
    /// Indicates whether or not the specified element is in Ruby content.
    /// </summary>
    /// <param name="element">The OpenXml element.</param>
    /// <returns>True, if the specified element is in Ruby content; otherwise, false. null, if the specified element does not have Ruby elements in the ancestors.</returns>
    public static bool?
        IsInRubyContent( this OpenXmlElement element ) // Indicates whether an element is belongs to ruby_content.
    {
        // Ancestors run nearest first, so the closest ruby-related ancestor decides. RubyContent
        // gives true, RubyBase or Ruby gives false, and an element with none of them gives null.
        foreach ( var parent in element.Ancestors() )
        {
            if ( parent is RubyContent ) return true;
            if ( parent is RubyBase ) return false;
            if ( parent is Ruby ) return false;
        }

        return default;
    }

    /// <summary>
    /// Indicates whether or not the specified element is in MarkupCompatibilityFallback.
    /// </summary>
    /// <param name="element">The OpenXml element.</param>
    /// <returns>True, if the specified element is in MarkupCompatibilityFallback; otherwise, false. null, if the specified element does not have MarkupCompatibility elements in the ancestors.</returns>
    public static bool? IsInAlternateContentFallback( this OpenXmlElement element )
    {
        // The nearest AlternateContent-related ancestor decides: Fallback gives true, Choice or
        // the AlternateContent container gives false, and none gives null.
        foreach ( var parent in element.Ancestors() )
        {
            if ( parent is AlternateContentFallback ) return true;
            if ( parent is AlternateContentChoice ) return false;
            if ( parent is AlternateContent ) return false;
        }

        return default;
    }

    public static bool IsInTextBox( this OpenXmlElement element )
    {
        // Any TextBoxContent ancestor at any depth counts, so text in a table inside a text box
        // also returns true.
        foreach ( var parent in element.Ancestors() )
            if ( parent is TextBoxContent )
                return true;

        return false;
    }

    public static bool IsTarget( this OpenXmlElement element )
    {
        // Targets are block containers (paragraphs, tables, rows, cells, text box content),
        // text-bearing leaves, and Drawing elements.
        return element.IsCompositeElement() || element.IsTextContentElement() || element.IsDrawingElement();
    }

    public static bool IsStyleTarget( this OpenXmlElement element )
    {
        // Style targets differ from IsTarget: runs are included, while text leaves and drawings
        // are not.
        return element.IsCompositeElement() || element is Run;
    }

    public static bool IsCompositeElement( this OpenXmlElement element )
    {
        return element is Paragraph
               || element is Table
               || element is TableRow
               || element is TableCell
               || element is TextBoxContent;
    }

    public static bool IsTextContentElement( this OpenXmlElement element )
    {
        // Only leaf elements of the listed types count, so composite elements return false before
        // the type tests.
        if ( element is not OpenXmlLeafElement ) return false;

        return element is Text
               || element is FieldCode
               || element is DeletedText
               || element is DeletedFieldCode
               || element is DocumentFormat.OpenXml.Wordprocessing.Break;
    }

    public static bool IsDrawingElement( this OpenXmlElement element )
    {
        return element is Drawing;
    }

    //-------------------------------------------------------------------------

    public static DrawingKind CreateDrawingKind( this Drawing drawing )
    {
        var location = drawing.GetLocation();
        if ( location == null ) return DrawingKind.Unsupported; // Not supported Drawing

        // Picture is tested before TextBoxContent, so a drawing that contains both is classified
        // as a picture.
        if ( location.FirstDescendantOrDefault<DocumentFormat.OpenXml.Drawing.Pictures.Picture>() != null )
            // Picture
            return DrawingKind.Picture;

        if ( location.FirstDescendantOrDefault<TextBoxContent>() != null )
            // Text box
            return DrawingKind.TextBox;

        return DrawingKind.Unsupported; // Not supported Drawing
    }

    /// <summary>
    /// Get picture instance from Drawing. 
    /// </summary>
    /// <param name="drawing"></param>
    /// <returns></returns>
    public static DocumentFormat.OpenXml.Drawing.Pictures.Picture? GetPicture( this Drawing drawing )
    {
        var location = drawing.GetLocation();
        if ( location == null ) return default; // Not supported Drawing
        return location.FirstDescendantOrDefault<DocumentFormat.OpenXml.Drawing.Pictures.Picture>();
    }

    /// <summary>
    /// Get TextBoxContent instance from Drawing.
    /// </summary>
    /// <param name="drawing"></param>
    /// <returns></returns>
    public static TextBoxContent? GetTextBoxContent( this Drawing drawing )
    {
        var location = drawing.GetLocation();
        if ( location == null ) return default; // Not supported Drawing

        return location.FirstDescendantOrDefault<TextBoxContent>();
    }

    //-------------------------------------------------------------------------

    public static IEnumerable<OpenXmlElement> EnumerateTarget( this OpenXmlElement element )
    {
        return element.DepthFirstSearch( x => x.IsTarget(), x => x.IsTarget() );
    }

    /// <summary>
    /// Get the instance of OpenXmlElement contained as text.
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string GetTextContent( this OpenXmlElement element )
    {
        // A Break with no type attribute becomes Environment.NewLine. A Break with any explicit
        // type, even textWrapping or page, yields "". Other element types also yield "", so
        // callers can concatenate results freely.
        return element switch
        {
            Text leaf => leaf.Text,
            FieldCode leaf => leaf.Text,
            DeletedText leaf => leaf.Text,
            DeletedFieldCode leaf => leaf.Text,
            Break leaf => leaf.GetBreakType().HasValue
                ? ""
                : Environment.NewLine,
            _ => ""
        };
    }

    public static BreakValues? GetBreakType( this Break br )
    {
        // Null when the type attribute is absent or has no value. This differs from Break(), which
        // falls back to TextWrapping.
        return br.Type?.HasValue ?? false ? br.Type.Value : null;
    }

    /// <summary>
    /// Get Drawing from Picture instance.
    /// </summary>
    /// <param name="picture"></param>
    /// <returns></returns>
    public static Drawing? GetContainerDrawing( this DocumentFormat.OpenXml.Drawing.Pictures.Picture picture )
    {
        // The containing Drawing is found with BottomAncestor. GetAlternativeTextValue relies on
        // it for its fallbacks.
        return picture.BottomAncestor<Drawing>();
    }

    /// <summary>
    /// Get the value of Link's "rId" from Picture.
    /// </summary>
    /// <param name="picture"></param>
    /// <returns></returns>
    public static string? GetRefId( this DocumentFormat.OpenXml.Drawing.Pictures.Picture picture )
    {
        // The relationship id is the embed attribute of the blip inside the picture's blip fill. A
        // missing step at any level yields null, so the image part cannot be resolved.
        return picture.BlipFill?.Blip?.Embed?.Value;
    }

    //-------------------------------------------------------------

    public static string GetAlternativeTextValue( this DocumentFormat.OpenXml.Drawing.Pictures.Picture picture )
    {
        // Fallback order: the picture's own description, then the containing drawing's
        // description, then its name, then "". Only null falls through, so an empty description
        // string stops the chain.
        return picture.GetAlternativeText()
               ?? picture.GetContainerDrawing()?.GetAlternativeText()
               ?? picture.GetContainerDrawing()?.GetName()
               ?? "";
    }

    //-------------------------------------------------------------

    public static string? CssBorderStyleValue( this BorderType? e )
    {
        // Null when no border style is set; otherwise the converter maps the style value to a CSS
        // keyword.
        var border = e.BorderType();
        if ( !border.HasValue ) return default;
        return BorderCssConverter.GetCssBorderStyleValue( border.Value );
    }

    public static string? CssBorderSizeValue( this BorderType? e )
    {
        var size = e?.Size();
        if ( size.HasValue )
        {
            // A missing border style defaults to Single before the size is converted, because the
            // converter takes the style together with the size.
            var borderType = e?.BorderType() ?? BorderValues.Single;
            var size2 = e?.Size();
            if ( size2.HasValue )
                return size2.Value.Pipe( x =>
                    BorderCssConverter.GetCssBorderSizeValue( x, borderType ) );
        }

        return default;
    }

    public static string? CssBorderColorValue( this BorderType? e )
    {
        // Color is converted only when present; an absent border or color yields null.
        if ( e?.Color() is { } color ) return BorderCssConverter.GetCssBorderColor( color );
        return default;
    }

    public static string? CssBorderSpaceValue( this BorderType? e )
    {
        var space = e?.Space();
        if ( space.HasValue )
        {
            var size = space.Value;
            // Invariant formatting keeps '.' as the decimal separator in any culture; a space of 4
            // gives "4.00pt".
            return FormattableString.Invariant($"{size:0.00}pt");
        }

        return default;
    }

    //-------------------------------------------------------------------------

    public static BreakValues? Break( this Break @break )
    {
        // An absent type attribute or one without a value both mean TextWrapping, so this never
        // returns null in practice.
        var spec = @break.Type;
        if ( spec == null ) return BreakValues.TextWrapping;
        if ( spec.HasValue ) return spec.Value;
        return BreakValues.TextWrapping;
    }

    public static AnyOf<Inline, Anchor>? Position( this Drawing e )
    {
        // Same Inline-before-Anchor preference as GetLocation, but returned as an AnyOf so callers
        // can tell the two cases apart.
        if ( e.Inline is { } inline ) return inline;
        if ( e.Anchor is { } anchor ) return anchor;
        return default;
    }

    public static string? Uri( this GraphicData data )
    {
        // Returns the URI only when the attribute exists, has a value and that value is not null.
        if ( data.Uri is { } uri && uri.HasValue && uri.Value is { } value ) return value;
        return default;
    }

    internal static WordDrawingKind Kind( string? uri )
    {
        // Exact string match on the graphic data URI. Null or any other URI maps to Unknown.
        return uri switch
        {
            "http://schemas.openxmlformats.org/drawingml/2006/picture" => WordDrawingKind.Picture,
            "http://schemas.microsoft.com/office/word/2010/wordprocessingShape" => WordDrawingKind.Shape,
            "http://schemas.openxmlformats.org/drawingml/2006/chart" => WordDrawingKind.Chart,
            "http://schemas.openxmlformats.org/drawingml/2006/diagram" => WordDrawingKind.Diagram,
            "http://schemas.microsoft.com/office/drawing/2017/model3d" => WordDrawingKind.Model3D,
            _ => WordDrawingKind.Unknown
        };
    }

    public static AnyOf<Picture, WordprocessingShape>? Child( this GraphicData data )
    {
        // Only pictures and Word shapes produce a child. Chart, diagram, 3D model and unknown
        // kinds yield null, as does a picture URI without a pic:pic child.
        return Kind( data.Uri() ) switch
        {
            WordDrawingKind.Picture when data.Picture() is { } pic => pic,
            WordDrawingKind.Shape when data.WordprocessingShape() is { } shape => shape,


            // Unknown
            _ => default
        };
    }

    public static Picture? Picture( this GraphicData data )
    {
        // SingleOrDefault returns null for no child but throws InvalidOperationException if the
        // graphic data holds more than one picture.
        return data.Elements<Picture>().SingleOrDefault();
    }

    public static string? GetAlternativeText( this DocumentFormat.OpenXml.Drawing.Pictures.Picture picture )
    {
        // The description is read from the picture's own non-visual drawing properties, not from
        // the drawing's DocProperties.
        return picture
            .FirstDescendantOrDefault<NonVisualDrawingProperties>()?
            .Description?
            .Value;
    }
    
    public static WordprocessingShape? WordprocessingShape( this GraphicData data )
    {
        // Same single-child rule as Picture(): more than one shape child throws.
        return data.Elements<WordprocessingShape>().SingleOrDefault();
    }

    public static bool? IsSimplePosition( this Anchor anchor )
    {
        // Three-state result: null when the simplePos attribute is absent or valueless, otherwise
        // its boolean value.
        if ( anchor.SimplePos == null ) return default;
        if ( anchor.SimplePos.HasValue )
        {
            var hasSimplePos = anchor.SimplePos.Value;
            return hasSimplePos;
        }

        return default;
    }

    public static Graphic? Graphic( this Anchor e )
    {
        // The null-conditional receiver lets a null anchor yield null; otherwise the first direct
        // Graphic child is returned.
        return e?.Elements<Graphic>().FirstOrDefault();
    }

    public static long? X( this SimplePosition simplePosition )
    {
        if ( simplePosition?.X == null ) return default;
        // Null when the position element or its x attribute is missing or has no value, so callers
        // can tell "unset" apart from zero.
        return simplePosition.X.HasValue ? simplePosition.X.Value : null;
    }

    public static long? Y( this SimplePosition simplePosition )
    {
        if ( simplePosition?.Y == null ) return default;
        // Mirrors X() for the y attribute, with the same null handling.
        return simplePosition.Y.HasValue ? simplePosition.Y.Value : null;
    }
}
