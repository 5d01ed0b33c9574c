/*
 * Extension methods that read a presentation Shape: its non-visual drawing id, its paragraph text,
 * and whether it is a body placeholder. Id, IsInSlide and Is all compare the same non-visual
 * drawing id; a shape without one never matches.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;

namespace Cydevex.Documents.Pptx.Extensions;

public static class ShapeExtensions
{
  /// <summary>
  /// 矩形に紐付いたスライド一意IDを取得します
  /// </summary>
  /// <param name="shape">対象の図形</param>
  /// <returns>スライド一意ID</returns>
  public static uint? Id(this Shape shape)
    => shape.NonVisualShapeProperties?.NonVisualDrawingProperties?.Id?.Value;

  /// <summary>
  /// 段落ごとにテキストを返します。
  /// https://learn.microsoft.com/ja-jp/dotnet/api/documentformat.openxml.presentation.textbody?view=openxml-3.0.1
  /// </summary>
  /// <param name="s"></param>
  /// <returns>それぞれの段落の内容</returns>
  public static IEnumerable<string> GetTextPerParagraph(this Shape s)
  {
    // Base text body.
    var textBody = s.GetFirstChild<TextBody>();
    // Only the first TextBody child is read, and only its direct paragraph children; a shape
    // without a text body yields an empty sequence.
    if ( textBody is null ) return Enumerable.Empty<string>();

    return textBody.Elements<DocumentFormat.OpenXml.Drawing.Paragraph>()
                   .Select(p => p.GetParagraphText());
  }
  
  /// <summary>
  /// テキスト本体を持つかどうかを返します。
  /// </summary>
  public static bool HasText(this Shape shape)
    => shape.GetFirstChild<TextBody>() is not null;

  /// <summary>
  /// This compares the shape's own drawing id, as Id returns it, with the given value.
  /// </summary>
  public static bool IsInSlide(this Shape arg, uint slideId) 
    => arg.NonVisualShapeProperties?.NonVisualDrawingProperties?.Id?.Value == slideId;
  /// <summary>
  /// Only a placeholder of type Body gives true; non-placeholder shapes give false.
  /// </summary>
  public static bool IsNoteBodyShape(this Shape shape)
    => shape.NonVisualShapeProperties?.ApplicationNonVisualDrawingProperties?.PlaceholderShape?.Type?.Value  ==
       PlaceholderValues.Body;
  /// <summary>
  /// The int is compared with the uint? as a widened value, so a negative shapeId never matches.
  /// </summary>
  public static bool Is(this Shape shape, int shapeId)
    => shape.NonVisualShapeProperties?.NonVisualDrawingProperties?.Id?.Value == shapeId;
}
