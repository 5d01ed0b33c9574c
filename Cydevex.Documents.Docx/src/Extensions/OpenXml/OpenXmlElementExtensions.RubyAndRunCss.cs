/*
 * Converts Word run formatting into CSS declarations, and reads a ruby element into a DocxRuby
 * made of its base text and its annotation text. GenerateCss gathers pairs from the Css* helpers
 * listed in GetCss, removes repeated keys and builds a dictionary from what remains. Each helper
 * asks a Calculated* resolver for the effective value and yields zero, one or two property/value
 * pairs. CalculatedBold shows how a value is resolved: the run's own element is used first, then
 * the run's style (from Style, or the default run style when Style gives none), then the
 * document's default run properties. Style and StyleId look up the run's referenced style by its
 * id in the main document part's style definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.Documents.Docx.Converters;
using Cydevex.Documents.OpenXml;
using Cydevex.Extensions;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Builds a DocxRuby from the base text and the annotation text; a missing part becomes an
    /// empty string, so the result never holds null text.
    /// </summary>
    public static DocxRuby ReadRuby(this DocumentFormat.OpenXml.Wordprocessing.Ruby ruby)
    {
        // Called as static methods, so a null child element reaches the null checks in RubyBase
        // and RubyContent instead of failing here.
        var rubyBase = RubyBase(ruby.RubyBase);
        var rubyContent = RubyContent(ruby.RubyContent);

        return new DocxRuby(rubyBase, rubyContent);
    }

    /// <summary>
    /// Returns an empty string for a missing base; otherwise DocxApi flattens the element's
    /// contents to plain text.
    /// </summary>
    public static string RubyBase(this DocumentFormat.OpenXml.Wordprocessing.RubyBase rubyBase)
    {
        return rubyBase is null ? "" : DocxApi.ConvertToText(rubyBase);
    }

    public static string RubyContent(this DocumentFormat.OpenXml.Wordprocessing.RubyContent rubyContent)
    {
        return rubyContent is null ? "" : DocxApi.ConvertToText(rubyContent);
    }

    /// <summary>
    /// Pairs are deduplicated by key before ToDictionary, which throws on a repeated key. Several
    /// helpers share a key: text-shadow comes from emboss, imprint, outline and shadow; display
    /// from spec vanish, vanish and web hidden; background from highlight and shading. The list
    /// order in GetCss decides which of these entries is met first.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GenerateCss(this DocumentFormat.OpenXml.Wordprocessing.Run run)
    {
        return run.GetCss().Distinct(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// RunProperties can be null for a run with no formatting; every helper takes a nullable
    /// argument, so a null is passed through as-is.
    /// </summary>
    static IEnumerable<KeyValuePair<string, string>> GetCss(this DocumentFormat.OpenXml.Wordprocessing.Run run)
    {
        var runProperty = run.RunProperties;

        // The spread order is significant, because deduplication by key works on this sequence;
        // moving a helper changes which duplicate is seen first.
        return
        [
            ..runProperty.CssBold(),
            ..runProperty.CssBorder(),
            ..runProperty.CssCaps(),
            ..runProperty.CssColor(),
            ..runProperty.CssDoubleStrike(),
            ..runProperty.GetWordStyle(),
            ..runProperty.CssEmboss(),
            ..runProperty.CssEmphasis(),
            ..runProperty.CssFontSize(),
            ..runProperty.CssHighlight(),
            ..runProperty.CssImprint(),
            ..runProperty.CssItalic(),
            ..runProperty.CssOutline(),
            ..runProperty.CssPosition(),
            ..runProperty.CssShading(),
            ..runProperty.CssShadow(),
            ..runProperty.CssSmallCaps(),
            ..runProperty.CssSpacing(),
            ..runProperty.CssSpecVanish(),
            ..runProperty.CssStrike(),
            ..runProperty.CssUnderline(),
            ..runProperty.CssVanish(),
            ..runProperty.CssVerticalTextAlignment(),
            ..runProperty.CssWebHidden()
        ];
    }

    /// <summary>
    /// Each missing link in the chain (properties, style id, main part, style definitions, styles
    /// root) returns null instead of throwing.
    /// </summary>
    public static DocumentFormat.OpenXml.Wordprocessing.Style? Style(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? runProperties)
    {
        if (runProperties is null)
            return default;

        var styleId = runProperties.StyleId();
        if (styleId is null)
            return default;

        var mainDocumentPart = runProperties.GetMainDocumentPart();
        if (mainDocumentPart is null)
            return default;

        var styleDefinitionsPart = mainDocumentPart.StyleDefinitionsPart;
        if (styleDefinitionsPart is null)
            return default;

        var styles = styleDefinitionsPart.Styles;
        if (styles is null)
            return default;

        // Only direct children of the styles root are searched. The == match is an exact,
        // case-sensitive string comparison, so a run style value "Emphasis" does not match a style
        // whose id is "emphasis". If several styles share an id, the first in document order wins.
        return styles.Elements<DocumentFormat.OpenXml.Wordprocessing.Style>()
            .Where(s => s.StyleId != null)
            .Where(s => s.StyleId?.Value == styleId)
            .FirstOrDefault();
    }

    /// <summary>
    /// Reads the val attribute of the run's rStyle element; an absent element, an absent attribute
    /// or an unset value all give null.
    /// </summary>
    public static string? StyleId(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var styleId = properties?.RunStyle?.Val;
        if (styleId is null)
            return default;

        return (styleId is { HasValue: true, Value: { } value }) ? value : default;
    }

    // 太字
    public static IEnumerable<KeyValuePair<string, string>> CssBold(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // A null result from Bold() means bold is unspecified at every level; it is treated as not
        // bold, so no declaration is emitted.
        var isBold = (properties?.CalculatedBold()).Bold();
        if (isBold ?? false)
        {
            yield return new KeyValuePair<string, string>("font-weight", "bold");
        }
    }

    // 太字 (Complex Script)
    public static IEnumerable<KeyValuePair<string, string>> CssBoldComplexScript(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Yields nothing, so complex-script bold never adds a declaration.
        yield break;
    }

    // 囲み線
    public static IEnumerable<KeyValuePair<string, string>> CssBorder(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The border can be null when no level sets it. The style lookup is called as an extension
        // on a possibly null value, and the other three use ?., so each part is emitted
        // independently.
        var border = properties?.CalculatedBorder();

        // Every border part is optional. A border that only sets a style yields just border-style,
        // with no width, color or padding entry.
        var cssStyle = border.CssBorderStyleValue();
        if (cssStyle is not null)
        {
            yield return new KeyValuePair<string, string>("border-style", cssStyle);
        }

        var cssWidth = border?.CssBorderSizeValue();
        if (cssWidth is not null)
        {
            yield return new KeyValuePair<string, string>("border-width", cssWidth);
        }

        var cssColor = border?.CssBorderColorValue();
        if (cssColor is not null)
        {
            yield return new KeyValuePair<string, string>("border-color", cssColor);
        }

        var cssPadding = border?.CssBorderSpaceValue();
        if (cssPadding is not null)
        {
            // The border's space attribute is emitted as CSS padding, which keeps text away from
            // the drawn border.
            yield return new KeyValuePair<string, string>("padding", cssPadding);
        }
    }

    // 英大文字
    public static IEnumerable<KeyValuePair<string, string>> CssCaps(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Caps only changes how text is shown, which matches text-transform; the stored characters
        // keep their case.
        var calculatedCaps = (properties?.CalculatedCaps()).Caps();
        if (calculatedCaps ?? false)
        {
            yield return new KeyValuePair<string, string>("text-transform", "uppercase");
        }
    }

    // 字幅の拡大/縮小
    public static IEnumerable<KeyValuePair<string, string>> CssCharacterScale(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Yields nothing, so character scaling never affects the CSS.
        yield break;
    }

    // 文字色
    public static IEnumerable<KeyValuePair<string, string>> CssColor(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The resolved color is written with a leading #, so a value such as FF0000 becomes
        // #FF0000.
        var cssColor = (properties?.CalculatedColor()).Color();
        if (cssColor is not null)
        {
            yield return new KeyValuePair<string, string>("color", cssColor.Pipe(x => $"#{x}"));
        }
    }

    // 二重取り消し線
    public static IEnumerable<KeyValuePair<string, string>> CssDoubleStrike(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Double strike is emitted as a single line-through, the same declaration CssStrike makes,
        // so with both set the key repeats and only one entry survives.
        var doubleStrikeTrough = (properties?.CalculatedDoubleStrike()).DoubleStrike();
        if (doubleStrikeTrough ?? false)
        {
            yield return new KeyValuePair<string, string>("text-decoration-line", "line-through");
        }
    }

    // 浮き出し
    public static IEnumerable<KeyValuePair<string, string>> CssEmboss(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var calculatedEmboss = (properties?.CalculatedEmboss()).Emboss();
        if (calculatedEmboss ?? false)
        {
            // The white shadow sits up and to the left and the black one down and to the right,
            // which gives the raised look; CssImprint uses the same offsets with the colors
            // swapped.
            yield return new KeyValuePair<string, string>("text-shadow", "-1px -1px 1px #ffffff, 1px 1px #000000");
        }
    }

    // 圏点
    public static IEnumerable<KeyValuePair<string, string>> CssEmphasis(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The emphasis value's own converter may yield several pairs; when no emphasis is
        // resolved, an empty sequence is returned.
        return (properties?.CalculatedEmphasis()).Emphasis() is { } value ? value.ConvertToCss() : [];
    }

    // Text Fit
    public static IEnumerable<KeyValuePair<string, string>> CssFitText(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // フォントサイズ
    public static IEnumerable<KeyValuePair<string, string>> CssFontSize(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Word stores run font size in half-points.
        var fontSize = (properties?.CalculatedFontSize()).FontSize();
        if (fontSize is not null)
        {
            // Half-points are halved and formatted with the invariant culture, so 24 becomes
            // "12pt" and the decimal separator is never a comma.
            yield return new KeyValuePair<string, string>("font-size", fontSize?.Pipe(x => FormattableString.Invariant($"{x / 2}pt")));
        }
    }

    // フォントサイズ (Complex Script)
    public static IEnumerable<KeyValuePair<string, string>> CssFontSizeComplexScript(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // 文字の背景色
    public static IEnumerable<KeyValuePair<string, string>> CssHighlight(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The run's own highlight element is read directly, not through a Calculated* resolver, so
        // the style chain is not consulted here. A converter result of null means no background is
        // emitted.
        var cssHighlightColor = (properties?.Highlight).Highlight() is { } highlight ? ConvertHighlightColor(highlight) : null;
        if (cssHighlightColor is not null)
        {
            yield return new KeyValuePair<string, string>("background", cssHighlightColor);
        }
    }

    // 刻印
    public static IEnumerable<KeyValuePair<string, string>> CssImprint(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var calculatedImprint = (properties?.CalculatedImprint()).Imprint();
        if (calculatedImprint ?? false)
        {
            // The black shadow is up-left and the white one down-right, the reverse of emboss,
            // which makes text look pressed in.
            yield return new KeyValuePair<string, string>("text-shadow", "-1px -1px 1px #000000, 1px 1px #ffffff");
        }
    }

    // 斜体
    public static IEnumerable<KeyValuePair<string, string>> CssItalic(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var isItalic = (properties?.CalculatedItalic()).Italic();
        if (isItalic ?? false)
        {
            yield return new KeyValuePair<string, string>("font-style", "italic");
        }
    }

    // 斜体 (Complex Script)
    public static IEnumerable<KeyValuePair<string, string>> CssItalicComplexScript(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // カーニング
    public static IEnumerable<KeyValuePair<string, string>> CssKern(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // 言語
    public static IEnumerable<KeyValuePair<string, string>> CssLanguages(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // アウトライン
    public static IEnumerable<KeyValuePair<string, string>> CssOutline(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var calculatedOutline = (properties?.CalculatedOutline()).Outline();
        if (calculatedOutline ?? false)
        {
            // Four one-pixel black shadows, one on each side, trace the glyph edges to imitate
            // outlined text.
            yield return new KeyValuePair<string, string>("text-shadow", "1px 0px 0px #000000, 0px 1px 0px #000000, -1px 0px 0px #000000, 0px -1px 0px #000000");
        }
    }

    // 文字位置
    public static IEnumerable<KeyValuePair<string, string>> CssPosition(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Position is in half-points, and a positive value raises the text.
        var position = (properties?.CalculatedPosition()).Position();
        if (position is not null)
        {
            yield return new KeyValuePair<string, string>("position", "relative");
            // CSS top grows downward, so the sign is flipped and the value halved: a position of 6
            // gives top -3pt, and -4 gives top 2pt. Relative positioning leaves the line layout
            // unchanged.
            yield return new KeyValuePair<string, string>("top", FormattableString.Invariant($"{-position.Value / 2}pt"));
        }
    }

    // 使用するフォント
    public static IEnumerable<KeyValuePair<string, string>> CssRunFonts(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Yields font-family from the resolved run fonts when they give a value.
        var runFonts = (properties?.CalculatedRunFonts()).RunFonts();
        if (runFonts is not null)
        {
            yield return new KeyValuePair<string, string>("font-family", runFonts);
        }
    }

    // 網掛け
    public static IEnumerable<KeyValuePair<string, string>> CssShading(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Pattern, foreground color and fill are read from the same resolved shading element.
        var calculatedShading = properties?.CalculatedShading();
        var shadingPattern = calculatedShading.Shading();
        var colorValue = Color(calculatedShading);
        var fillValue = Fill(calculatedShading);
        // All three parts must be present; if any one is missing, no background is emitted at all.
        if (shadingPattern is not null && colorValue is not null && fillValue is not null)
        {
            // The pattern, color and fill are combined into one color, which is then written as a
            // CSS background value.
            var shadingColor = ShadingConverter.ResolveShadingColor(shadingPattern.Value, colorValue, fillValue);
            var background = ColorConverter.ConvertBackground(shadingColor);
            yield return new KeyValuePair<string, string>("background", background);
        }
    }

    // 影
    public static IEnumerable<KeyValuePair<string, string>> CssShadow(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var shadow = (properties?.CalculatedShadow()).Shadow();
        if (shadow ?? false)
        {
            // A two-pixel offset with a two-pixel blur in black imitates Word's shadow effect.
            yield return new KeyValuePair<string, string>("text-shadow", "2px 2px 2px #000000");
        }
    }

    // スモールキャップス
    public static IEnumerable<KeyValuePair<string, string>> CssSmallCaps(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var smallCaps = (properties?.CalculatedSmallCaps()).SmallCaps();
        if (smallCaps ?? false)
        {
            yield return new KeyValuePair<string, string>("font-variant", "small-caps");
        }
    }

    // 行送りで行間を統一
    public static IEnumerable<KeyValuePair<string, string>> CssSnapToGrid(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Yields nothing, so grid snapping never affects the CSS.
        yield break;
    }

    // 文字間隔
    public static IEnumerable<KeyValuePair<string, string>> CssSpacing(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Character spacing is stored in twentieths of a point.
        var calculatedSpacing = (properties?.CalculatedSpacing()).Spacing();
        if (calculatedSpacing is not null)
        {
            // Dividing by 20.0 keeps fractions: 30 gives 1.5pt and -10 gives -0.5pt, so condensed
            // spacing becomes a negative letter-spacing.
            var spacingInPt = calculatedSpacing.Value / 20.0;
            yield return new KeyValuePair<string, string>("letter-spacing", FormattableString.Invariant($"{spacingInPt}pt"));
        }
    }

    // 表示/非表示
    public static IEnumerable<KeyValuePair<string, string>> CssSpecVanish(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var specVanish = (properties?.CalculatedSpecVanish()).SpecVanish();
        if (specVanish ?? false)
        {
            // Spec vanish, vanish and web hidden all hide the run with display none, so when
            // several are set the key repeats and one entry is kept.
            yield return new KeyValuePair<string, string>("display", "none");
        }
    }

    // 取り消し線
    public static IEnumerable<KeyValuePair<string, string>> CssStrike(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        var strikeThrough = (properties?.CalculatedStrike()).Strike();
        if (strikeThrough ?? false)
        {
            yield return new KeyValuePair<string, string>("text-decoration-line", "line-through");
        }
    }

    // テキスト効果
    public static IEnumerable<KeyValuePair<string, string>> CssTextEffect(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        yield break;
    }

    // 下線
    public static IEnumerable<KeyValuePair<string, string>> CssUnderline(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The resolved underline element is read first; its value alone picks the CSS form below.
        var calculatedUnderline = properties?.CalculatedUnderline();
        var underline = calculatedUnderline.Underline();
        if (underline is { } underlineValue)
        {
            // Strike and double strike are checked again here because text-decoration is a
            // shorthand that resets text-decoration-line. Without repeating line-through, an
            // underlined struck run would lose its strike line. For example, Single with strike
            // set gives "underline line-through".
            var struck = ((properties?.CalculatedStrike()).Strike() ?? false) || ((properties?.CalculatedDoubleStrike()).DoubleStrike() ?? false);
            // Solid and wavy kinds use text-decoration. Double, dotted and dashed kinds, including
            // the dot-dash variants, use border-bottom-style, because plain text-decoration
            // underline has no style part; these cases never add line-through.
            switch (underlineValue)
            {
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Single: // 一重
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Words: // 単語ごと
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Double: // 二重
                    yield return new KeyValuePair<string, string>("border-bottom-style", "double");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Thick: // 太線
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Dotted: // 点線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dotted");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DottedHeavy: // 太点線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dotted");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Dash: // 破線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DashedHeavy: // 太破線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DashLong: // 長破線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DashLongHeavy: // 太長破線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DotDash: // 一点鎖線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DashDotHeavy: // 太一点鎖線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DotDotDash: // 二点鎖線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.DashDotDotHeavy: // 太二点鎖線
                    yield return new KeyValuePair<string, string>("border-bottom-style", "dashed");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.Wave: // 波線
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.WavyHeavy: // 太波線
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.WavyDouble: // 二重波線
                    yield return new KeyValuePair<string, string>("text-decoration", struck ? "underline line-through" : "underline");
                    break;
                case DocumentFormat.OpenXml.Wordprocessing.UnderlineValues.None: // なし
                    // None sets its own text-decoration value instead of yielding nothing.
                    yield return new KeyValuePair<string, string>("text-decoration", "notset");
                    break;
                default:
                    // Any kind not listed above falls back to a plain underline line.
                    yield return new KeyValuePair<string, string>("text-decoration-line", "underline");
                    break;
            }
        }
    }

    // 非表示
    public static IEnumerable<KeyValuePair<string, string>> CssVanish(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // An unset value counts as visible, so only an explicit true hides the run.
        var vanish = (properties?.CalculatedVanish()).Vanish();
        if (vanish ?? false)
        {
            yield return new KeyValuePair<string, string>("display", "none");
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssVerticalTextAlignment(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The resolved alignment value is converted by VerticalPositionValuesConverter; the
        // converter's null result, or no alignment at all, yields no declaration.
        var verticalTextAlignment = (properties?.CalculatedVerticalTextAlignment()).VerticalTextAlignment()?.Pipe(
            x => VerticalPositionValuesConverter.ConvertToCssValue(x));
        if (verticalTextAlignment is not null)
        {
            yield return new KeyValuePair<string, string>("vertical-align", verticalTextAlignment);
        }
    }

    // Web 非表示
    public static IEnumerable<KeyValuePair<string, string>> CssWebHidden(this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // Web-hidden text is hidden in the generated CSS too, with display none.
        var webHidden = (properties?.CalculatedWebHidden()).WebHidden();
        if (webHidden ?? false)
        {
            yield return new KeyValuePair<string, string>("display", "none");
        }
    }

    // 太字
    public static DocumentFormat.OpenXml.Wordprocessing.Bold? CalculatedBold(
        this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The run's referenced style is used when found; otherwise the default run style stands
        // in. Only that one style's own run properties are consulted.
        var style = properties?.Style() ?? properties.DefaultRunStyle();
        var defaultRunStyle = properties?.GetDocumentDefaultRunProperties();
        // Precedence runs from the run's direct formatting, through the style, to the document
        // defaults. The first non-null element wins even if it turns bold off, so an explicit
        // false on the run overrides a bold style.
        return properties?.Bold ?? style?.StyleRunProperties?.Bold ?? defaultRunStyle?.Bold;
    }

    // 太字 (Complex Script)
    public static DocumentFormat.OpenXml.Wordprocessing.BoldComplexScript? CalculatedBoldComplexScript(
        this DocumentFormat.OpenXml.Wordprocessing.RunProperties? properties)
    {
        // The style is resolved the same way as in CalculatedBold.
        var style = properties?.Style() ?? properties.DefaultRunStyle();
        var defaultRunStyle = properties?.GetDocumentDefaultRunProperties();
        // The same three-level precedence as CalculatedBold is applied to the complex-script bold
        // element.
        return properties?.BoldComplexScript ?? style?.StyleRunProperties?.BoldComplexScript ?? defaultRunStyle?.BoldComplexScript;
    }
}
