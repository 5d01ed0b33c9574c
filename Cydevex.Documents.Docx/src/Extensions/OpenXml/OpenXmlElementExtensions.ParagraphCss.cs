/*
 * Turns a Word paragraph's resolved properties into CSS name/value pairs and classifies the
 * paragraph as a numbered item, heading or plain paragraph. Each Css* method looks up one property
 * through a Resolve* helper and yields zero or more pairs, so callers can concatenate them into
 * one declaration list. GenerateCss flattens the groups produced by EnumerateParagraphCss, and
 * GenerateCssForBorderContainer emits only the indentation and border pairs. GetBorderHashCode
 * hashes the same two inputs, so paragraphs with identical border and indentation markup get equal
 * hashes. Style lookups walk from the properties to the main document part's style definitions and
 * return null as soon as any link is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions;
using Cydevex.Documents.Docx.Converters;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
   /// <summary>
   /// Maps a Word number format to a CSS list-style-type keyword, for example UpperLetter becomes
   /// upper-alpha and Bullet becomes disc. Many formats are mapped to "decimal", including
   /// enclosed, text-based, Hindi, Thai and Russian ones, and any value not listed also falls
   /// through to "decimal". The result is therefore never null or empty.
   /// </summary>
   private static String GetListStyleTypeValue(NumberFormatValues numberFormatValues)
   {
      if (numberFormatValues==NumberFormatValues.Decimal) return "decimal";
      if (numberFormatValues==NumberFormatValues.UpperRoman) return "upper-roman";
      if (numberFormatValues==NumberFormatValues.LowerRoman) return "lower-roman";
      if (numberFormatValues==NumberFormatValues.UpperLetter) return "upper-alpha";
      if (numberFormatValues==NumberFormatValues.LowerLetter) return "lower-alpha";
      if (numberFormatValues==NumberFormatValues.Ordinal) return "decimal";
      if (numberFormatValues==NumberFormatValues.CardinalText) return "decimal";
      if (numberFormatValues==NumberFormatValues.OrdinalText) return "decimal";
      if (numberFormatValues==NumberFormatValues.Hex) return "decimal";
      if (numberFormatValues==NumberFormatValues.Chicago) return "decimal";
      if (numberFormatValues==NumberFormatValues.IdeographDigital) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.JapaneseCounting) return "japanese-informal";
      if (numberFormatValues==NumberFormatValues.Aiueo) return "katakana";
      if (numberFormatValues==NumberFormatValues.Iroha) return "katakana-iroha";
      if (numberFormatValues==NumberFormatValues.DecimalFullWidth) return "decimal";
      if (numberFormatValues==NumberFormatValues.DecimalHalfWidth) return "decimal";
      if (numberFormatValues==NumberFormatValues.JapaneseLegal) return "japanese-formal";
      if (numberFormatValues==NumberFormatValues.JapaneseDigitalTenThousand) return "japanese-informal";
      if (numberFormatValues==NumberFormatValues.DecimalEnclosedCircle) return "decimal";
      if (numberFormatValues==NumberFormatValues.DecimalFullWidth2) return "decimal";
      if (numberFormatValues==NumberFormatValues.AiueoFullWidth) return "hiragana";
      if (numberFormatValues==NumberFormatValues.IrohaFullWidth) return "hiragana-iroha";
      if (numberFormatValues==NumberFormatValues.DecimalZero) return "decimal-leading-zero";
      if (numberFormatValues==NumberFormatValues.Bullet) return "disc";
      if (numberFormatValues==NumberFormatValues.Ganada) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.Chosung) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.DecimalEnclosedFullstop) return "decimal";
      if (numberFormatValues==NumberFormatValues.DecimalEnclosedParen) return "decimal";
      if (numberFormatValues==NumberFormatValues.DecimalEnclosedCircleChinese) return "decimal";
      if (numberFormatValues==NumberFormatValues.IdeographEnclosedCircle) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.IdeographTraditional) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.IdeographZodiac) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.IdeographZodiacTraditional) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.TaiwaneseCounting) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.IdeographLegalTraditional) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.TaiwaneseCountingThousand) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.TaiwaneseDigital) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.ChineseCounting) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.ChineseLegalSimplified) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.ChineseCountingThousand) return "cjk-ideographic";
      if (numberFormatValues==NumberFormatValues.KoreanDigital) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.KoreanCounting) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.KoreanLegal) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.KoreanDigital2) return "korean-hangul-formal";
      if (numberFormatValues==NumberFormatValues.VietnameseCounting) return "decimal";
      if (numberFormatValues==NumberFormatValues.RussianLower) return "decimal";
      if (numberFormatValues==NumberFormatValues.RussianUpper) return "decimal";
      if (numberFormatValues==NumberFormatValues.None) return "none";
      if (numberFormatValues==NumberFormatValues.NumberInDash) return "decimal";
      if (numberFormatValues==NumberFormatValues.Hebrew1) return "hebrew";
      if (numberFormatValues==NumberFormatValues.Hebrew2) return "hebrew";
      if (numberFormatValues==NumberFormatValues.ArabicAlpha) return "decimal";
      if (numberFormatValues==NumberFormatValues.ArabicAbjad) return "decimal";
      if (numberFormatValues==NumberFormatValues.HindiVowels) return "decimal";
      if (numberFormatValues==NumberFormatValues.HindiConsonants) return "decimal";
      if (numberFormatValues==NumberFormatValues.HindiNumbers) return "decimal";
      if (numberFormatValues==NumberFormatValues.HindiCounting) return "decimal";
      if (numberFormatValues==NumberFormatValues.ThaiLetters) return "decimal";
      if (numberFormatValues==NumberFormatValues.ThaiNumbers) return "decimal";
      if (numberFormatValues==NumberFormatValues.ThaiCounting) return "decimal";
      if (numberFormatValues==NumberFormatValues.BahtText) return "decimal";
      if (numberFormatValues==NumberFormatValues.DollarText) return "decimal";
      if (numberFormatValues==NumberFormatValues.Custom) return "decimal";
      return "decimal";
   }

   /// <summary>
   /// Numbering wins over outline level: a paragraph whose resolved numbering properties yield a
   /// level is a list item even if it also carries an outline level. An outline level element only
   /// makes a heading when its value is present; otherwise the paragraph stays plain.
   /// </summary>
   public static ParagraphKind GetParagraphKind(this Paragraph paragraph)
   {
      var numbering = ResolveNumberingProperties(paragraph);
      if (numbering != null && Level(numbering) != null)
      {
         return ParagraphKind.Numbering;
      }

      var outlineLevel = ResolveOutlineLevel(paragraph);
      if (outlineLevel == null)
      {
         return ParagraphKind.Paragraph;
      }
      else
      {
         if (OutlineLevel(outlineLevel).HasValue) return ParagraphKind.Heading;
         return ParagraphKind.Paragraph;
      }
   }

   /// <summary>
   /// Combines the raw OuterXml of the resolved borders and indentation, so two paragraphs hash
   /// alike only when both fragments are textually identical. A missing element contributes null,
   /// so two paragraphs that both lack borders and indentation also hash alike.
   /// </summary>
   public static Int32 GetBorderHashCode(this Paragraph paragraph)
   {
      var paragraphBorders = ResolveParagraphBorders(paragraph);
      var indentation = ResolveIndentation(paragraph);
      return HashCode.Combine(paragraphBorders?.OuterXml, indentation?.OuterXml);
   }

   /// <summary>
   /// Returns 0.0 both when no indentation resolves and when the indentation has no absolute left
   /// value, so callers cannot tell these cases apart.
   /// </summary>
   public static Double AbsoluteLeftInInches(this Paragraph p)
   {
      var indentation = ResolveIndentation(p);
      if (indentation == null) return 0.0;
      return GetAbsoluteLeftInInches(indentation) ?? 0.0;
   }

   /// <summary>
   /// Style type of the styles that a paragraph style id refers to.
   /// </summary>
   private const String HighlightedStyleNames = "paragraph";

   /// <summary>
   /// Returns null if the style id is absent or whitespace, the properties are not attached to a
   /// main document part, or the part has no style definitions. Only styles whose type text equals
   /// the paragraph type and whose id matches exactly are considered. With duplicate ids, the first
   /// one in document order is returned.
   /// </summary>
   public static Style? Style(this ParagraphProperties p)
   {
      if (p == null) return null;

      var styleId = ParagraphStyleId(p.ParagraphStyleId);
      if (styleId == null) return null;
      if (String.IsNullOrWhiteSpace(styleId)) return null;

      var mainDocumentPart = GetMainDocumentPart(p);
      if (mainDocumentPart == null) return null;

      var styleDefinitionsPart = mainDocumentPart.StyleDefinitionsPart;
      if (styleDefinitionsPart == null) return null;

      var styles = styleDefinitionsPart.Styles;
      if (styles == null) return null;

      return styles
         .Elements<Style>()
         .Where(s => s.Type?.HasValue == true)
         .Where(s => s.Type?.InnerText == HighlightedStyleNames)
         .Where(s => s.StyleId?.HasValue == true)
         .Where(s => s.StyleId?.Value == styleId)
         .FirstOrDefault();
   }

   /// <summary>
   /// The nullable result separates "no paragraph-mark run properties at all" (null) from "present
   /// but not vanished" (false).
   /// </summary>
   public static Boolean? ContainsSpecVanish(this ParagraphProperties? properties)
   {
      if (properties == null) return null;

      var paragraphMarkRunProperties = properties.ParagraphMarkRunProperties;
      if (paragraphMarkRunProperties == null) return null;

      var specVanishes = paragraphMarkRunProperties.Elements<SpecVanish>();
      // Counts a SpecVanish element whose Val is absent or true.
      return specVanishes.Any(v => v.Val == null || v.Val.Value == true);
   }

   /// <summary>
   /// Either argument being null gives false. Otherwise the pair counts as the same when both lack
   /// a style id or both have the same id. If only one side has an id, the early check returns
   /// false, for example "Heading1" against no id.
   /// </summary>
   public static Boolean AreReferencingSameStyles(ParagraphProperties x, ParagraphProperties y)
   {
      if (x == null) return false;
      if (y == null) return false;

      var xParagraphStyleId = ParagraphStyleId(x.ParagraphStyleId);
      var yParagraphStyleId = ParagraphStyleId(y.ParagraphStyleId);

      if ((xParagraphStyleId == null) != (yParagraphStyleId == null)) return false;

      // By this point either both ids are null or both are set, so only the last comparison can
      // still return false.
      return xParagraphStyleId == null 
         || yParagraphStyleId == null
         || xParagraphStyleId == yParagraphStyleId;
   }

   /// <summary>
   /// The result is lazy: the per-property groups are flattened in order only when the sequence is
   /// enumerated.
   /// </summary>
   public static IEnumerable<KeyValuePair<String, String>> GenerateCss(this Paragraph paragraph, Double marginLeft)
   {
      return
         EnumerateParagraphCss(paragraph, marginLeft)
         .SelectMany(x => x);
   }

   /// <summary>
   /// Indentation pairs come before border pairs, and marginLeft is subtracted from the left indent
   /// exactly as in CssIndentation.
   /// </summary>
   public static IEnumerable<KeyValuePair<String, String>> GenerateCssForBorderContainer(this Paragraph paragraph, Double marginLeft)
   {
      return
         paragraph.CssIndentation(marginLeft)
         .Concat(paragraph.CssParagraphBorders());
   }

   public static IEnumerable<KeyValuePair<String, String>> CssFontFamily(this Paragraph paragraph)
   {
      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssFontSize(this Paragraph paragraph)
   {
      // Collects every RunProperties found by the depth-first search, computes each font size and
      // drops those without one via OfType<Double>.
      var sizes =
         paragraph
         .DepthFirstSearch(x => x is TextBoxContent)
         .OfType<RunProperties>()
         .Select(x => x.CalculatedFontSize().FontSize())
         .OfType<Double>()
         .ToArray();
      // With no sized runs, no font-size pair is produced rather than a default.
      if (sizes.IsEmpty()) yield break;

      // The largest size is halved and written as points, treating the values as half-points, so
      // 21 becomes 10.5pt. Invariant formatting keeps the decimal point under any culture.
      var maximum = sizes.Select(x => x).Max() / 2;
      yield return new KeyValuePair<String, String>("font-size", FormattableString.Invariant($"{maximum}pt"));
   }

   public static IEnumerable<KeyValuePair<String, String>> CssAdjustRightIndent(this Paragraph properties)
   {
      var x = properties?.ResolveAdjustRightIndent()?.AdjustRightIndent();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssAutoSpaceDE(this Paragraph properties)
   {
      var x = properties?.ResolveAutoSpaceDE()?.AutoSpaceDE();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssAutoSpaceDN(this Paragraph properties)
   {
      var x = properties?.ResolveAutoSpaceDN()?.AutoSpaceDN();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssBiDi(this Paragraph properties)
   {
      var x = properties?.ResolveBiDi()?.BiDi();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssConditionalFormatStyle(this Paragraph properties)
   {
      var x = properties?.ResolveConditionalFormatStyle()?.ConditionalFormatStyle();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssContextualSpacing(this Paragraph? properties)
   {
      var x = properties.ResolveContextualSpacing().ContextualSpacing();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssDivId(this Paragraph? properties)
   {
      var divId = properties.ResolveDivId().DivId();
      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssFrameProperties(this Paragraph? properties)
   {
      var frameProperties = properties.ResolveFrameProperties();
      yield break;
   }

   /// <summary>
   /// Emits margins and, when present, a text indent, all formatted as inches with two decimals.
   /// marginLeft is subtracted from the absolute left indent, so the margin is relative to whatever
   /// offset the caller already applied. For example, left 1.5in with marginLeft 0.5 gives
   /// margin-left 1.00in.
   /// </summary>
   public static IEnumerable<KeyValuePair<String, String>> CssIndentation(this Paragraph? properties, Double marginLeft)
   {
      var indentation = properties.ResolveIndentation();
      var bidi = properties.ResolveBiDi().BiDi() ?? false;

      var left = (indentation.GetAbsoluteLeftInInches() ?? 0.0) - marginLeft;
      var right = indentation.GetAbsoluteRightInInches() ?? 0.0;
      var firstLine = indentation.GetFirstLineInInches();
      var hanging = indentation.GetHangingInInches();

      // A hanging indent takes precedence over a first-line indent when both resolve.
      if (hanging != null)
      {
         // The hanging amount is taken off the margin and then given back through the "hanging"
         // text-indent. For example, left 1.00in and hanging 0.25in give margin-left 0.75in and
         // text-indent "0.25in hanging".
         var valueToUse = left - hanging.Value;
         if (!bidi)
         {
            // CSS is always left-to-right regardless of inline direction.
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{valueToUse:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{right:0.00}in"));
         }
         else
         {
            // In a right-to-left paragraph Word's left indent sits on the visual right, so the two
            // values swap CSS sides.
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{valueToUse:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{right:0.00}in"));
         }
         yield return new KeyValuePair<String, String>("text-indent", FormattableString.Invariant($"{hanging.Value:0.00}in hanging"));
      }
      else if (firstLine != null)
      {
         if (!bidi)
         {
            // CSS is always left-to-right regardless of inline direction.
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{left:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{right:0.00}in"));
         }
         else
         {
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{left:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{right:0.00}in"));
         }
         // A first-line indent keeps the full left margin and is emitted as a plain positive
         // text-indent.
         yield return new KeyValuePair<String, String>("text-indent", FormattableString.Invariant($"{firstLine.Value:0.00}in"));
      }
      else
      {
         // With neither hanging nor first-line indent, only the two margins are emitted, with the
         // same bidi side swap.
         if (!bidi)
         {
            // CSS is always left-to-right regardless of inline direction.
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{left:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{right:0.00}in"));
         }
         else
         {
            yield return new KeyValuePair<String, String>("margin-right", FormattableString.Invariant($"{left:0.00}in"));
            yield return new KeyValuePair<String, String>("margin-left", FormattableString.Invariant($"{right:0.00}in"));
         }
      }
   }

   public static IEnumerable<KeyValuePair<String, String>> CssJustification(this Paragraph? properties)
   {
      var bidi = properties.ResolveBiDi().BiDi() ?? false;
      var justification = properties.ResolveJustification().Justification();
      if (justification.HasValue)
      {
         // Passes the bidi flag with the justification value so the converter can choose the CSS
         // alignment for the paragraph's direction. Nothing is emitted when no justification
         // resolves.
         yield return new KeyValuePair<String, String>("text-align", JustificationValuesConverter.ConvertToCss(justification.Value, bidi));
      }
   }

   public static IEnumerable<KeyValuePair<String, String>> CssKeepLines(this Paragraph? properties)
   {
      var x = properties?.ResolveKeepLines()?.KeepLines();
      // Only an explicit true produces output; false or an unresolved value yields nothing,
      // leaving the browser's default breaking.
      if (x != null && x.Value)
      {
         yield return new KeyValuePair<String, String>("break-inside", "avoid-page");
      }
    }

   public static IEnumerable<KeyValuePair<String, String>> CssKeepNext(this Paragraph properties)
   {
      var x = properties?.ResolveKeepNext()?.KeepNext();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssKinsoku(this Paragraph properties)
   {
      var  x = properties?.ResolveKinsoku()?.Kinsoku();
      // A true kinsoku setting asks for strict line breaking; otherwise no pair is produced.
      if (x != null && x.Value)
      {
         yield return new KeyValuePair<String, String>("line-break", "strict");
      }
    }

   public static IEnumerable<KeyValuePair<String, String>> CssMirrorIndents(this Paragraph? properties)
   {
      var x = properties?.ResolveMirrorIndents()?.MirrorIndents();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssOutlineLevel(this Paragraph? properties)
   {
      var x = properties?.ResolveOutlineLevel()?.OutlineLevel();
      if (x != null)
      {
         // Carries the outline level into the style as a custom property, which has no visual
         // effect on its own but keeps the value readable by stylesheets.
         yield return new KeyValuePair<String, String>("--docx-outline-level", x.Value.ToString());
      }
   }

   public static IEnumerable<KeyValuePair<String, String>> CssOverflowPunctuation(this Paragraph? properties)
   {
      var x = properties?.ResolveOverflowPunctuation()?.OverflowPunctuation();

      yield break;
   }

   public static IEnumerable<KeyValuePair<String, String>> CssPageBreakBefore(this Paragraph? properties)
   {
      var x = properties?.ResolvePageBreakBefore()?.PageBreakBefore();
      // Only a true value forces a page break before the paragraph; false or absent emits nothing.
      if (x != null && x.Value)
      {
         yield return new KeyValuePair<String, String>("break-before", "page");
      }
   }
}
