/*
 * Reads one attribute from a WordprocessingML element, such as a border, shading or run-property
 * element, and turns it into a nullable CLR value so callers can tell "not specified" (null) apart
 * from a real setting. The methods share no state and can be called in any order. On/off elements
 * like Caps or Italic follow a presence rule: no element gives null, and an element without a
 * usable Val gives true. FontSize, FontSizeComplexScript and Position parse their string Val into
 * a double, and RunFonts resolves a font hint to a typeface from the document theme's minor fonts.
 */
using System;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.OpenXml;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections;
using String = System.String;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

/// <summary>
/// <see cref="DocumentFormat.OpenXml.OpenXmlElement" />の拡張メソッド。
/// </summary>
public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// 罫線タイプを取得します。
    /// </summary>
    /// <param name="borderType"></param>
    /// <returns></returns>
    public static BorderValues? BorderType(this DocumentFormat.OpenXml.Wordprocessing.BorderType? borderType)
    {
        // A null border fails the property pattern just as a missing Val does, so both return
        // null; only a Val whose HasValue is true yields a border style.
        return borderType is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// サイズを取得します。
    /// </summary>
    /// <param name="borderType"></param>
    /// <returns></returns>
    public static uint? Size(this DocumentFormat.OpenXml.Wordprocessing.BorderType? borderType)
    {
        // The size comes back as the raw stored number, with no unit conversion.
        return borderType is { Size: { HasValue: true } size } ? size.Value : null;
    }
    
    /// <summary>
    /// 色を取得します。
    /// </summary>
    /// <param name="borderType"></param>
    /// <returns></returns>
    public static string? Color(this DocumentFormat.OpenXml.Wordprocessing.BorderType? borderType)
    {
        // The null-conditional access lets a null border reach the pattern as null, and the Value:
        // { } part also rejects a Val that holds a null string.
        return borderType?.Color is { HasValue: true, Value: { } color } ? color : null;
    }
    
    /// <summary>
    /// 罫線間の距離を取得します。
    /// </summary>
    /// <param name="borderType"></param>
    /// <returns></returns>
    public static double? Space(this DocumentFormat.OpenXml.Wordprocessing.BorderType? borderType)
    {
        //nullable intをdoubleに変換する
        return borderType is { Space: { HasValue: true } space } ? space.Value : null;
    }
    
    /// <summary>
    /// すべて大文字で表示するかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Caps(this DocumentFormat.OpenXml.Wordprocessing.Caps? e)
    {
        // No caps element means the property is not set at this level, so null is returned rather
        // than false, which leaves the caller free to fall back to a style or default.
        if (e == null)
        {
            return null;
        }

        // An element written without a val attribute, as in <w:caps/>, switches the property on,
        // so it reads as true.
        if (e.Val == null)
        {
            return true;
        }
        
        // With a parsed val the stored boolean wins, so val="false" gives false; a Val object
        // whose HasValue is false also falls back to true.
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 漢字の文字倍率を指定します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static long? CharacterScale(this DocumentFormat.OpenXml.Wordprocessing.CharacterScale? e)
    {
        // Unlike the on/off elements, a missing scale element or attribute gives null, never a
        // default.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return null;
        }
        
        // When present, the scale is returned as stored, without conversion.
        return e.Val is { HasValue: true } val ? val.Value : null;
    }
    
    /// <summary>
    /// テキスト色を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static string? Color(this DocumentFormat.OpenXml.Wordprocessing.Color e)
    {
        // The parameter is not marked nullable but is still checked, so a run without a color
        // element yields null.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return null;
        }

        // The color string is returned exactly as stored in the attribute, with no parsing or
        // normalizing.
        return e.Val is { HasValue: true, Value: { } val } ? val : null;
    }
    
    /// <summary>
    /// 文字の打ち消し線を両側に引くかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? DoubleStrike(this DocumentFormat.OpenXml.Wordprocessing.DoubleStrike e)
    {
        // Uses the same presence rule as Caps, so no element gives null.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            // A bare <w:dstrike/> means on.
            return true;
        }

        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// East Asianレイアウトの垂直方向の文字の連を示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Vertical(this DocumentFormat.OpenXml.Wordprocessing.EastAsianLayout e)
    {
        // These layout flags are optional attributes, so an absent attribute yields null rather
        // than true even when the element exists.
        return e is { Vertical: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// 縦方向の文字を横方向の幅へ圧縮を示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? VerticalCompress(this DocumentFormat.OpenXml.Wordprocessing.EastAsianLayout e)
    {
        // Works like Vertical, but for the compress attribute.
        return e is { VerticalCompress: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// 文字を浮き出し模様にするかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Emboss(this DocumentFormat.OpenXml.Wordprocessing.Emboss e)
    {
        // Emboss follows the presence rule: an absent element gives null, a bare element gives
        // true, and an explicit val decides otherwise.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 文字列の中にある東アジアテキストのアクセント記号を表示する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static EmphasisMarkValues? Emphasis(this DocumentFormat.OpenXml.Wordprocessing.Emphasis e)
    {
        // Returns the mark type from Val, or null when the element or its value is absent.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// このテキスト範囲に幅の固定を指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static uint? FitText(this DocumentFormat.OpenXml.Wordprocessing.FitText e)
    {
        // Only Val is read; any other attribute on the element is ignored.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// フォントサイズを取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static double? FontSize(this DocumentFormat.OpenXml.Wordprocessing.FontSize e)
    {
        // Val is stored as text and parsed with double.TryParse, so text that does not parse
        // yields null instead of throwing. The number is not rescaled: val="24" returns 24, which
        // in the OOXML half-point unit is a 12-point font.
        return e is { Val: { HasValue: true, Value: { } val } } ? double.TryParse(val, out var size) ? size : null : null;
    }
    
    /// <summary>
    /// ComplexScript文字のフォントサイズを取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static double? FontSizeComplexScript(this DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript e)
    {
        // Uses the same parsing as FontSize, applied to the complex-script size.
        return e is { Val: { HasValue: true, Value: { } val } } ? double.TryParse(val, out var size) ? size : null : null;
    }
    
    /// <summary>
    /// ハイライトの色を示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static HighlightColorValues? Highlight(this DocumentFormat.OpenXml.Wordprocessing.Highlight e)
    {
        // Returns the highlight color enum, or null when it is not set.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// 文字を印刻表示にするかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Imprint(this DocumentFormat.OpenXml.Wordprocessing.Imprint e)
    {
        // Imprint uses the presence rule as well.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// イタリック体を示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Italic(this DocumentFormat.OpenXml.Wordprocessing.Italic e)
    {
        // A null Italic element means italic is not specified here, not that it is off.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// ComplexScript文字でイタリック体を示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? ItalicComplexScript(this DocumentFormat.OpenXml.Wordprocessing.ItalicComplexScript e)
    {
        // A compact form of the presence rule: a null Val fails the pattern and falls through to
        // true, so the separate Val null check used elsewhere is not needed.
        return e == null ? null : e.Val is { HasValue: true } val ? val.Value : true;
    }

    /// <summary>
    /// テキストがカーニングされ始めるフォントサイズを指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static uint? Kern(this DocumentFormat.OpenXml.Wordprocessing.Kern e)
    {
        // Kern has no implied default, so a missing element or attribute gives null.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return null;
        }
        
        // The stored value is returned unchanged.
        return e.Val is { HasValue: true } val ? val.Value : null;
    }
    
    /// <summary>
    /// 使用された言語を指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static string? Languages(this DocumentFormat.OpenXml.Wordprocessing.Languages e)
    {
        // Only the Val attribute is read, so language settings held in the element's other
        // attributes are not returned.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return null;
        }

        return e.Val is { HasValue: true, Value: { } val } ? val : null;
    }
    
    /// <summary>
    /// 文字に概観の文字属性を適用するかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Outline(this DocumentFormat.OpenXml.Wordprocessing.Outline e)
    {
        
        // Outline follows the same presence rule.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// ベースラインより相対的に上または下に文字を表示する距離（半ポイント単位）を指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static double? Position(this DocumentFormat.OpenXml.Wordprocessing.Position e)
    {
        //nullable doubのデフォルト値はnullなので、nullで返す
        return e is { Val: { HasValue: true, Value: { } val } } ? double.TryParse(val, out var position) ? position : null : null;
    }
    
    /// <summary>
    /// RunFontsから対象Hint値を実際のフォント名に変換して返します。
    /// </summary>
    /// <param name="fonts"></param>
    /// <returns></returns>
    public static string? RunFonts(this DocumentFormat.OpenXml.Wordprocessing.RunFonts fonts)
    {
        // A null element and a missing hint both return null before any theme lookup.
        if (fonts == null)
        {
            return null;
        }

        // Only the hint is consulted. The font name attributes on the element are not read, so an
        // element with fonts set but no hint still returns null.
        if (fonts.Hint == null)
        {
            return null;
        }

        // The theme path uses null-conditional steps, so a missing main document part, theme part,
        // theme elements, font scheme or minor font leaves the looked-up font null and the method
        // falls through to null.
        var mainDocumentPart = fonts.GetMainDocumentPart();
        // All three minor fonts are looked up before the hint is checked, even though at most one
        // is used.
        var hMinorFont = mainDocumentPart?.ThemePart?.Theme.ThemeElements?.FontScheme?.MinorFont?.LatinFont;
        var eaMinorFont = mainDocumentPart?.ThemePart?.Theme.ThemeElements?.FontScheme?.MinorFont?.EastAsianFont;
        var csMinorFont = mainDocumentPart?.ThemePart?.Theme.ThemeElements?.FontScheme?.MinorFont?.ComplexScriptFont;
        
        // The Default hint maps to the Latin minor font, EastAsia to the East Asian minor font,
        // and ComplexScript to the complex-script minor font; there is no fallback between them.
        if (fonts.Hint.Value == FontTypeHintValues.Default)
        {
            // デフォルトフォント
            if (hMinorFont is { Typeface: { HasValue: true, Value: { } val } })
            {
                // The typeface is wrapped in double quotes, so a theme typeface T is returned as
                // "T" with the quote characters included.
                return $"\"{hMinorFont.Typeface.Value}\"";
            }
        }
        else if(fonts.Hint.Value == FontTypeHintValues.EastAsia)
        {
            // 東アジアマイナーフォント
            if (eaMinorFont is { Typeface: { HasValue: true, Value: { } val } })
            {
                return $"\"{eaMinorFont.Typeface.Value}\"";
            }
        }
        else if(fonts.Hint.Value == FontTypeHintValues.ComplexScript)
        {
            // 複合文字のマイナーフォント
            if (csMinorFont is { Typeface: { HasValue: true, Value: { } val } })
            {
                return $"\"{csMinorFont.Typeface.Value}\"";
            }
        }
        
        // Reached for any other hint value, or when the selected theme font has no typeface.
        return null;
    }
    
    /// <summary>
    /// 網掛けの塗りつぶしパターンを指定する値を取得します。
    /// </summary>
    /// <param name="shading"></param>
    /// <returns></returns>
    public static ShadingPatternValues? Shading(this DocumentFormat.OpenXml.Wordprocessing.Shading shading)
    {
        // Returns the fill pattern only; the colors are read by Color and Fill.
        return shading is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// 指定されたパターンカラーを取得します。
    /// </summary>
    /// <param name="shading"></param>
    /// <returns></returns>
    public static string? Color(this DocumentFormat.OpenXml.Wordprocessing.Shading shading)
    {
        // Color and Fill return the attribute text unchanged, or null for a null shading or an
        // attribute without a non-null value.
        return shading?.Color is { HasValue: true, Value: { } color } ? color : null;
    }
    
    /// <summary>
    /// 指定されたバックグラウンドカラーを取得します。
    /// </summary>
    /// <param name="shading"></param>
    /// <returns></returns>
    public static string? Fill(this DocumentFormat.OpenXml.Wordprocessing.Shading shading)
    {
        // Fill holds the background color and Color the pattern color; a null shading reaches the
        // pattern as null through the null-conditional access.
        return shading?.Fill is { HasValue: true, Value: { } fill } ? fill : null;
    }
    
    /// <summary>
    /// 文字に影つき模様で現すかどうかを示すある値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Shadow(this DocumentFormat.OpenXml.Wordprocessing.Shadow e)
    {
        // Shadow follows the presence rule.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 文字が小型大文字で表示されるか判断する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? SmallCaps(this DocumentFormat.OpenXml.Wordprocessing.SmallCaps e)
    {
        // SmallCaps follows the same rule; for example, <w:smallCaps w:val="0"/> gives false,
        // while a bare <w:smallCaps/> gives true.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 文章がドキュメントグリッドにあわせて行の高さを調整するかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? SnapToGrid(this DocumentFormat.OpenXml.Wordprocessing.SnapToGrid e)
    {
        // SnapToGrid: a bare element gives true, and no element gives null.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 間隔（Twips単位）を指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static int? Spacing(this DocumentFormat.OpenXml.Wordprocessing.Spacing e)
    {
        // The signed value is returned as stored, with no unit conversion, and null when absent.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// SpecVanishの値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? SpecVanish(this DocumentFormat.OpenXml.Wordprocessing.SpecVanish e)
    {
        // SpecVanish follows the presence rule.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// 文字に打ち消し線を引くかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Strike(this DocumentFormat.OpenXml.Wordprocessing.Strike e)
    {
        // Strike follows the presence rule.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
    
    /// <summary>
    /// テキストエフェクトを指定する値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static TextEffectValues? TextEffect(this DocumentFormat.OpenXml.Wordprocessing.TextEffect e)
    {
        // Returns the text effect enum, or null.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// アンダーラインの種類を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static UnderlineValues? Underline(this DocumentFormat.OpenXml.Wordprocessing.Underline e)
    {
        // Only the underline type is read; other attributes on the element are not returned.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// 文字が特定のスタイルで表示させるかを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? Vanish(this DocumentFormat.OpenXml.Wordprocessing.Vanish e)
    {
        // Uses the same compact presence rule as ItalicComplexScript.
        return e == null ? null : e.Val is { HasValue: true } val ? val.Value : true;
        
    }
    
    /// <summary>
    /// テキストの縦方向の配置を指定します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static VerticalPositionValues? VerticalTextAlignment(this DocumentFormat.OpenXml.Wordprocessing.VerticalTextAlignment e)
    {
        // Returns the alignment enum, or null when the element or its value is absent.
        return e is { Val: { HasValue: true } val } ? val.Value : null;
    }
    
    /// <summary>
    /// HTTPページ上では表示しないが記憶はしておくことを示す値を取得します。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static bool? WebHidden(this DocumentFormat.OpenXml.Wordprocessing.WebHidden e)
    {
        // WebHidden follows the presence rule: a bare element gives true.
        if (e == null)
        {
            return null;
        }

        if (e.Val == null)
        {
            return true;
        }
        
        return e.Val is { HasValue: true } val ? val.Value : true;
    }
}
