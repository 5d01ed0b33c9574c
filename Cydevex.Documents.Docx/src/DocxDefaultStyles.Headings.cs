/*
 * Builds the Word style definitions for nine heading levels as Open XML elements and hands them
 * out lazily, one at a time. The nine paragraph styles, with IDs "1" through "9", come first. The
 * nine character styles, with IDs "10" through "90", follow, and each one links back to the
 * paragraph style whose ID is its own without the trailing zero. Each style is built bottom-up:
 * property elements are created, appended to a paragraph-properties or run-properties container,
 * and the containers are then appended to the style in schema order. All eighteen styles share the
 * same theme major fonts, theme text colour, UI priority and revision ID, so changing one level's
 * look usually needs the matching edit in its partner style.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx;

public static partial class DocxDefaultStyles
{
    /// <summary>
    /// Because this is an iterator method, nothing is built until the caller starts enumerating. On
    /// the first MoveNext all nine paragraph styles are constructed before the first one is
    /// yielded. The character styles are created only when the caller asks for the tenth item, so a
    /// consumer that stops after nine never allocates them. Each new enumeration runs the body
    /// again and yields new element instances. Since an element that already has a parent cannot be
    /// appended elsewhere, enumerate once per target styles part instead of reusing the yielded
    /// objects.
    /// </summary>
    public static IEnumerable<Style> MakeDefaultStyleElements()
    {
        // Heading 1 paragraph style. Paragraphs reference the ID "1" in their style property, and
        // character style "10" below points back to it, so renaming this ID also means changing
        // LinkedStyle in that character style.
        var style17 = new Style { Type = StyleValues.Paragraph, StyleId = "1" };
        var styleName52 = new StyleName { Val = "heading 1" };
        // BasedOn and NextParagraphStyle both name the ID "a", which must be a paragraph style in
        // the same styles part. Properties not set here are inherited from it, and a new paragraph
        // started after the heading in an editor gets that style.
        var basedOn52 = new BasedOn { Val = "a" };
        var nextParagraphStyle38 = new NextParagraphStyle { Val = "a" };
        // The pairing is two-way: this paragraph style names character style "10", and that style
        // carries LinkedStyle "1" in return. Both sides must change together.
        var linkedStyle14 = new LinkedStyle { Val = "10" };
        // UIPriority orders the style in the editor's style lists, and every style in this method
        // uses 9. PrimaryStyle marks the style for the quick-style gallery.
        var uIPriority15 = new UIPriority { Val = 9 };
        var primaryStyle15 = new PrimaryStyle();
        // Every style built here carries this same fixed revision-save ID; nothing in the method
        // derives or varies it.
        var rsid3 = new Rsid { Val = "00653AB9" };

        // Paragraph properties for level 1. The children are appended in the sequence the
        // WordprocessingML schema fixes for paragraph properties: keepNext, keepLines, spacing,
        // outline level. Another order produces XML that fails schema validation.
        var styleParagraphProperties14 = new StyleParagraphProperties();
        // KeepNext holds the heading on the same page as the paragraph after it. KeepLines stops
        // the heading itself from splitting across a page break.
        var keepNext4 = new KeepNext();
        var keepLines4 = new KeepLines();
        // Spacing is in twentieths of a point, so 280 gives 14 pt before the heading and 80 gives
        // 4 pt after. Levels 2 and 3 use 160/80 (8 pt/4 pt), and levels 4 to 9 use 80/40 (4 pt/2
        // pt).
        var spacingBetweenLines26 = new SpacingBetweenLines { Before = "280", After = "80" };
        // Outline levels are zero-based, so heading 1 gets 0 and heading 9 gets 8. This value
        // places the paragraph in the document outline, which outline-based tables of contents and
        // navigation read.
        var outlineLevel3 = new OutlineLevel { Val = 0 };

        styleParagraphProperties14.Append(keepNext4);
        styleParagraphProperties14.Append(keepLines4);
        styleParagraphProperties14.Append(spacingBetweenLines26);
        styleParagraphProperties14.Append(outlineLevel3);

        // Run properties for level 1: theme major fonts, theme text colour and an explicit 16 pt
        // size. Only levels 1 to 3 set a size; the lower levels carry fonts and colour alone.
        var styleRunProperties14 = new StyleRunProperties();
        // Each script slot points at a theme font slot rather than a named typeface, so the
        // heading face follows the document's theme. Latin text uses the major high-ANSI font,
        // East Asian text the major East Asian font, and complex-script text the major
        // bidirectional font.
        var runFonts43 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        // ThemeColor Text1 takes precedence when the theme can resolve it. The literal "000000" is
        // the fallback value stored alongside it.
        var color15 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        // Sizes are in half-points, so "32" is 16 pt. The complex-script size is set to the same
        // value so that Latin and complex-script text in one heading render at the same size.
        var fontSize11 = new FontSize { Val = "32" };
        var fontSizeComplexScript11 = new FontSizeComplexScript { Val = "32" };

        // Appended in the schema's order for run properties: fonts, colour, size, complex-script
        // size. Putting the size before the colour breaks validation.
        styleRunProperties14.Append(runFonts43);
        styleRunProperties14.Append(color15);
        styleRunProperties14.Append(fontSize11);
        styleRunProperties14.Append(fontSizeComplexScript11);

        // Style children follow the schema's sequence: name, basedOn, next, link, uiPriority,
        // unhideWhenUsed, qFormat, rsid, then paragraph and run properties. Every style in this
        // method keeps that order. A new child element must be slotted into its schema position,
        // not appended at the end.
        style17.Append(styleName52);
        style17.Append(basedOn52);
        style17.Append(nextParagraphStyle38);
        style17.Append(linkedStyle14);
        style17.Append(uIPriority15);
        style17.Append(primaryStyle15);
        style17.Append(rsid3);
        style17.Append(styleParagraphProperties14);
        style17.Append(styleRunProperties14);

        // Heading 2, ID "2", linked to character style "20". It differs from level 1 in its
        // spacing before (160), its size (28 half-points), outline level 1, and the UnhideWhenUsed
        // flag.
        var style18 = new Style { Type = StyleValues.Paragraph, StyleId = "2" };
        var styleName53 = new StyleName { Val = "heading 2" };
        var basedOn53 = new BasedOn { Val = "a" };
        var nextParagraphStyle39 = new NextParagraphStyle { Val = "a" };
        var linkedStyle15 = new LinkedStyle { Val = "20" };
        var uIPriority16 = new UIPriority { Val = 9 };
        // UnhideWhenUsed is present on headings 2 to 9 but absent from heading 1. It tells the
        // editor to show the style in its lists once the style is in use.
        var unhideWhenUsed7 = new UnhideWhenUsed();
        var primaryStyle16 = new PrimaryStyle();
        var rsid4 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties15 = new StyleParagraphProperties();
        var keepNext5 = new KeepNext();
        var keepLines5 = new KeepLines();
        // 160 twentieths of a point is 8 pt before the heading; 80 is 4 pt after.
        var spacingBetweenLines27 = new SpacingBetweenLines { Before = "160", After = "80" };
        // Zero-based level 1, so this paragraph sits one step below heading 1 in the document
        // outline.
        var outlineLevel4 = new OutlineLevel { Val = 1 };

        styleParagraphProperties15.Append(keepNext5);
        styleParagraphProperties15.Append(keepLines5);
        styleParagraphProperties15.Append(spacingBetweenLines27);
        styleParagraphProperties15.Append(outlineLevel4);

        var styleRunProperties15 = new StyleRunProperties();
        var runFonts44 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color16 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        // 28 half-points is 14 pt, set for both Latin and complex-script runs.
        var fontSize12 = new FontSize { Val = "28" };
        var fontSizeComplexScript12 = new FontSizeComplexScript { Val = "28" };

        styleRunProperties15.Append(runFonts44);
        styleRunProperties15.Append(color16);
        styleRunProperties15.Append(fontSize12);
        styleRunProperties15.Append(fontSizeComplexScript12);

        style18.Append(styleName53);
        style18.Append(basedOn53);
        style18.Append(nextParagraphStyle39);
        style18.Append(linkedStyle15);
        style18.Append(uIPriority16);
        style18.Append(unhideWhenUsed7);
        style18.Append(primaryStyle16);
        style18.Append(rsid4);
        style18.Append(styleParagraphProperties15);
        style18.Append(styleRunProperties15);

        // Heading 3, ID "3", linked to "30". It uses the same spacing as level 2, outline level 2,
        // and a size of 24 half-points (12 pt).
        var style19 = new Style { Type = StyleValues.Paragraph, StyleId = "3" };
        var styleName54 = new StyleName { Val = "heading 3" };
        var basedOn54 = new BasedOn { Val = "a" };
        var nextParagraphStyle40 = new NextParagraphStyle { Val = "a" };
        var linkedStyle16 = new LinkedStyle { Val = "30" };
        var uIPriority17 = new UIPriority { Val = 9 };
        var unhideWhenUsed8 = new UnhideWhenUsed();
        var primaryStyle17 = new PrimaryStyle();
        var rsid5 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties16 = new StyleParagraphProperties();
        var keepNext6 = new KeepNext();
        var keepLines6 = new KeepLines();
        var spacingBetweenLines28 = new SpacingBetweenLines { Before = "160", After = "80" };
        var outlineLevel5 = new OutlineLevel { Val = 2 };

        styleParagraphProperties16.Append(keepNext6);
        styleParagraphProperties16.Append(keepLines6);
        styleParagraphProperties16.Append(spacingBetweenLines28);
        styleParagraphProperties16.Append(outlineLevel5);

        var styleRunProperties16 = new StyleRunProperties();
        var runFonts45 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color17 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        // "24" half-points is 12 pt. This is the last paragraph heading level that sets its own
        // size.
        var fontSize13 = new FontSize { Val = "24" };
        var fontSizeComplexScript13 = new FontSizeComplexScript { Val = "24" };

        styleRunProperties16.Append(runFonts45);
        styleRunProperties16.Append(color17);
        styleRunProperties16.Append(fontSize13);
        styleRunProperties16.Append(fontSizeComplexScript13);

        style19.Append(styleName54);
        style19.Append(basedOn54);
        style19.Append(nextParagraphStyle40);
        style19.Append(linkedStyle16);
        style19.Append(uIPriority17);
        style19.Append(unhideWhenUsed8);
        style19.Append(primaryStyle17);
        style19.Append(rsid5);
        style19.Append(styleParagraphProperties16);
        style19.Append(styleRunProperties16);

        // Heading 4, ID "4", linked to "40". From here down, spacing shrinks to 80/40 (4 pt
        // before, 2 pt after), and the run properties carry no size. The size therefore comes from
        // base style "a" or the document defaults.
        var style20 = new Style { Type = StyleValues.Paragraph, StyleId = "4" };
        var styleName55 = new StyleName { Val = "heading 4" };
        var basedOn55 = new BasedOn { Val = "a" };
        var nextParagraphStyle41 = new NextParagraphStyle { Val = "a" };
        var linkedStyle17 = new LinkedStyle { Val = "40" };
        var uIPriority18 = new UIPriority { Val = 9 };
        var unhideWhenUsed9 = new UnhideWhenUsed();
        var primaryStyle18 = new PrimaryStyle();
        var rsid6 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties17 = new StyleParagraphProperties();
        var keepNext7 = new KeepNext();
        var keepLines7 = new KeepLines();
        var spacingBetweenLines29 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel6 = new OutlineLevel { Val = 3 };

        styleParagraphProperties17.Append(keepNext7);
        styleParagraphProperties17.Append(keepLines7);
        styleParagraphProperties17.Append(spacingBetweenLines29);
        styleParagraphProperties17.Append(outlineLevel6);

        // Only fonts and colour are set here. With no FontSize element, levels 4 to 9 look alike
        // and differ only in ID, name, link and outline level.
        var styleRunProperties17 = new StyleRunProperties();
        var runFonts46 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color18 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties17.Append(runFonts46);
        styleRunProperties17.Append(color18);

        style20.Append(styleName55);
        style20.Append(basedOn55);
        style20.Append(nextParagraphStyle41);
        style20.Append(linkedStyle17);
        style20.Append(uIPriority18);
        style20.Append(unhideWhenUsed9);
        style20.Append(primaryStyle18);
        style20.Append(rsid6);
        style20.Append(styleParagraphProperties17);
        style20.Append(styleRunProperties17);

        // Heading 5, ID "5", outline level 4, linked to "50". Every other value matches heading 4.
        var style21 = new Style { Type = StyleValues.Paragraph, StyleId = "5" };
        var styleName56 = new StyleName { Val = "heading 5" };
        var basedOn56 = new BasedOn { Val = "a" };
        var nextParagraphStyle42 = new NextParagraphStyle { Val = "a" };
        var linkedStyle18 = new LinkedStyle { Val = "50" };
        var uIPriority19 = new UIPriority { Val = 9 };
        var unhideWhenUsed10 = new UnhideWhenUsed();
        var primaryStyle19 = new PrimaryStyle();
        var rsid7 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties18 = new StyleParagraphProperties();
        var keepNext8 = new KeepNext();
        var keepLines8 = new KeepLines();
        var spacingBetweenLines30 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel7 = new OutlineLevel { Val = 4 };

        styleParagraphProperties18.Append(keepNext8);
        styleParagraphProperties18.Append(keepLines8);
        styleParagraphProperties18.Append(spacingBetweenLines30);
        styleParagraphProperties18.Append(outlineLevel7);

        var styleRunProperties18 = new StyleRunProperties();
        var runFonts47 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color19 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties18.Append(runFonts47);
        styleRunProperties18.Append(color19);

        style21.Append(styleName56);
        style21.Append(basedOn56);
        style21.Append(nextParagraphStyle42);
        style21.Append(linkedStyle18);
        style21.Append(uIPriority19);
        style21.Append(unhideWhenUsed10);
        style21.Append(primaryStyle19);
        style21.Append(rsid7);
        style21.Append(styleParagraphProperties18);
        style21.Append(styleRunProperties18);

        // Heading 6, ID "6", outline level 5, linked to "60". Every other value matches heading 4.
        var style22 = new Style { Type = StyleValues.Paragraph, StyleId = "6" };
        var styleName57 = new StyleName { Val = "heading 6" };
        var basedOn57 = new BasedOn { Val = "a" };
        var nextParagraphStyle43 = new NextParagraphStyle { Val = "a" };
        var linkedStyle19 = new LinkedStyle { Val = "60" };
        var uIPriority20 = new UIPriority { Val = 9 };
        var unhideWhenUsed11 = new UnhideWhenUsed();
        var primaryStyle20 = new PrimaryStyle();
        var rsid8 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties19 = new StyleParagraphProperties();
        var keepNext9 = new KeepNext();
        var keepLines9 = new KeepLines();
        var spacingBetweenLines31 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel8 = new OutlineLevel { Val = 5 };

        styleParagraphProperties19.Append(keepNext9);
        styleParagraphProperties19.Append(keepLines9);
        styleParagraphProperties19.Append(spacingBetweenLines31);
        styleParagraphProperties19.Append(outlineLevel8);

        var styleRunProperties19 = new StyleRunProperties();
        var runFonts48 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color20 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties19.Append(runFonts48);
        styleRunProperties19.Append(color20);

        style22.Append(styleName57);
        style22.Append(basedOn57);
        style22.Append(nextParagraphStyle43);
        style22.Append(linkedStyle19);
        style22.Append(uIPriority20);
        style22.Append(unhideWhenUsed11);
        style22.Append(primaryStyle20);
        style22.Append(rsid8);
        style22.Append(styleParagraphProperties19);
        style22.Append(styleRunProperties19);

        // Heading 7, ID "7", outline level 6, linked to "70". Every other value matches heading 4.
        var style23 = new Style { Type = StyleValues.Paragraph, StyleId = "7" };
        var styleName58 = new StyleName { Val = "heading 7" };
        var basedOn58 = new BasedOn { Val = "a" };
        var nextParagraphStyle44 = new NextParagraphStyle { Val = "a" };
        var linkedStyle20 = new LinkedStyle { Val = "70" };
        var uIPriority21 = new UIPriority { Val = 9 };
        var unhideWhenUsed12 = new UnhideWhenUsed();
        var primaryStyle21 = new PrimaryStyle();
        var rsid9 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties20 = new StyleParagraphProperties();
        var keepNext10 = new KeepNext();
        var keepLines10 = new KeepLines();
        var spacingBetweenLines32 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel9 = new OutlineLevel { Val = 6 };

        styleParagraphProperties20.Append(keepNext10);
        styleParagraphProperties20.Append(keepLines10);
        styleParagraphProperties20.Append(spacingBetweenLines32);
        styleParagraphProperties20.Append(outlineLevel9);

        var styleRunProperties20 = new StyleRunProperties();
        var runFonts49 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color21 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties20.Append(runFonts49);
        styleRunProperties20.Append(color21);

        style23.Append(styleName58);
        style23.Append(basedOn58);
        style23.Append(nextParagraphStyle44);
        style23.Append(linkedStyle20);
        style23.Append(uIPriority21);
        style23.Append(unhideWhenUsed12);
        style23.Append(primaryStyle21);
        style23.Append(rsid9);
        style23.Append(styleParagraphProperties20);
        style23.Append(styleRunProperties20);

        // Heading 8, ID "8", outline level 7, linked to "80". Every other value matches heading 4.
        var style24 = new Style { Type = StyleValues.Paragraph, StyleId = "8" };
        var styleName59 = new StyleName { Val = "heading 8" };
        var basedOn59 = new BasedOn { Val = "a" };
        var nextParagraphStyle45 = new NextParagraphStyle { Val = "a" };
        var linkedStyle21 = new LinkedStyle { Val = "80" };
        var uIPriority22 = new UIPriority { Val = 9 };
        var unhideWhenUsed13 = new UnhideWhenUsed();
        var primaryStyle22 = new PrimaryStyle();
        var rsid10 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties21 = new StyleParagraphProperties();
        var keepNext11 = new KeepNext();
        var keepLines11 = new KeepLines();
        var spacingBetweenLines33 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel10 = new OutlineLevel { Val = 7 };

        styleParagraphProperties21.Append(keepNext11);
        styleParagraphProperties21.Append(keepLines11);
        styleParagraphProperties21.Append(spacingBetweenLines33);
        styleParagraphProperties21.Append(outlineLevel10);

        var styleRunProperties21 = new StyleRunProperties();
        var runFonts50 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color22 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties21.Append(runFonts50);
        styleRunProperties21.Append(color22);

        style24.Append(styleName59);
        style24.Append(basedOn59);
        style24.Append(nextParagraphStyle45);
        style24.Append(linkedStyle21);
        style24.Append(uIPriority22);
        style24.Append(unhideWhenUsed13);
        style24.Append(primaryStyle22);
        style24.Append(rsid10);
        style24.Append(styleParagraphProperties21);
        style24.Append(styleRunProperties21);

        // Heading 9, ID "9", linked to "90". It uses outline level 8, the highest value that still
        // marks a heading, since level 9 means body text.
        var style25 = new Style { Type = StyleValues.Paragraph, StyleId = "9" };
        var styleName60 = new StyleName { Val = "heading 9" };
        var basedOn60 = new BasedOn { Val = "a" };
        var nextParagraphStyle46 = new NextParagraphStyle { Val = "a" };
        var linkedStyle22 = new LinkedStyle { Val = "90" };
        var uIPriority23 = new UIPriority { Val = 9 };
        var unhideWhenUsed14 = new UnhideWhenUsed();
        var primaryStyle23 = new PrimaryStyle();
        var rsid11 = new Rsid { Val = "00653AB9" };

        var styleParagraphProperties22 = new StyleParagraphProperties();
        var keepNext12 = new KeepNext();
        var keepLines12 = new KeepLines();
        var spacingBetweenLines34 = new SpacingBetweenLines { Before = "80", After = "40" };
        var outlineLevel11 = new OutlineLevel { Val = 8 };

        styleParagraphProperties22.Append(keepNext12);
        styleParagraphProperties22.Append(keepLines12);
        styleParagraphProperties22.Append(spacingBetweenLines34);
        styleParagraphProperties22.Append(outlineLevel11);

        var styleRunProperties22 = new StyleRunProperties();
        var runFonts51 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color23 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties22.Append(runFonts51);
        styleRunProperties22.Append(color23);

        style25.Append(styleName60);
        style25.Append(basedOn60);
        style25.Append(nextParagraphStyle46);
        style25.Append(linkedStyle22);
        style25.Append(uIPriority23);
        style25.Append(unhideWhenUsed14);
        style25.Append(primaryStyle23);
        style25.Append(rsid11);
        style25.Append(styleParagraphProperties22);
        style25.Append(styleRunProperties22);

        // Execution pauses at each yield. The character-style code below runs only when the caller
        // asks for the tenth item.
        yield return style17;
        yield return style18;
        yield return style19;
        yield return style20;
        yield return style21;
        yield return style22;
        yield return style23;
        yield return style24;
        yield return style25;

        // Character style "10" is the run-level partner of heading 1. Applying it to a selection
        // gives that text the heading's font, colour and size without changing the paragraph.
        // CustomStyle is set on all nine character styles and on none of the paragraph headings.
        var style26 = new Style { Type = StyleValues.Character, StyleId = "10", CustomStyle = true };
        // The display name is used exactly as given. The run properties below, not this name,
        // determine how the text looks.
        var styleName61 = new StyleName { Val = "見出し 1 (文字)" };
        // Based on the character style with ID "a0", which must exist in the same styles part for
        // inheritance to resolve. This is a different base from the paragraph styles' "a".
        var basedOn61 = new BasedOn { Val = "a0" };
        // Points back to paragraph style "1", completing the two-way link that heading 1 starts
        // with LinkedStyle "10".
        var linkedStyle23 = new LinkedStyle { Val = "1" };
        var uIPriority24 = new UIPriority { Val = 9 };
        var rsid12 = new Rsid { Val = "00653AB9" };

        // Character styles hold run properties only. They repeat the paired paragraph style's
        // values exactly (theme fonts, Text1 colour, 32 half-points), so any change to heading 1's
        // look needs the same change here.
        var styleRunProperties23 = new StyleRunProperties();
        var runFonts52 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color24 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        var fontSize14 = new FontSize { Val = "32" };
        var fontSizeComplexScript14 = new FontSizeComplexScript { Val = "32" };

        styleRunProperties23.Append(runFonts52);
        styleRunProperties23.Append(color24);
        styleRunProperties23.Append(fontSize14);
        styleRunProperties23.Append(fontSizeComplexScript14);

        // Same child order as the paragraph styles, minus the elements these character styles do
        // not set: next paragraph style, unhide flag, primary flag and paragraph properties.
        style26.Append(styleName61);
        style26.Append(basedOn61);
        style26.Append(linkedStyle23);
        style26.Append(uIPriority24);
        style26.Append(rsid12);
        style26.Append(styleRunProperties23);

        // Partner of heading 2: ID "20", linked to "2", with a size of 28 half-points (14 pt)
        // matching its paragraph style.
        var style27 = new Style { Type = StyleValues.Character, StyleId = "20", CustomStyle = true };
        var styleName62 = new StyleName { Val = "見出し 2 (文字)" };
        var basedOn62 = new BasedOn { Val = "a0" };
        var linkedStyle24 = new LinkedStyle { Val = "2" };
        var uIPriority25 = new UIPriority { Val = 9 };
        var rsid13 = new Rsid { Val = "00653AB9" };

        var styleRunProperties24 = new StyleRunProperties();
        var runFonts53 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color25 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        var fontSize15 = new FontSize { Val = "28" };
        var fontSizeComplexScript15 = new FontSizeComplexScript { Val = "28" };

        styleRunProperties24.Append(runFonts53);
        styleRunProperties24.Append(color25);
        styleRunProperties24.Append(fontSize15);
        styleRunProperties24.Append(fontSizeComplexScript15);

        style27.Append(styleName62);
        style27.Append(basedOn62);
        style27.Append(linkedStyle24);
        style27.Append(uIPriority25);
        style27.Append(rsid13);
        style27.Append(styleRunProperties24);

        // Partner of heading 3: ID "30", linked to "3", with a size of 24 half-points (12 pt). It
        // is the last character style with an explicit size.
        var style28 = new Style { Type = StyleValues.Character, StyleId = "30", CustomStyle = true };
        var styleName63 = new StyleName { Val = "見出し 3 (文字)" };
        var basedOn63 = new BasedOn { Val = "a0" };
        var linkedStyle25 = new LinkedStyle { Val = "3" };
        var uIPriority26 = new UIPriority { Val = 9 };
        var rsid14 = new Rsid { Val = "00653AB9" };

        var styleRunProperties25 = new StyleRunProperties();
        var runFonts54 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color26 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };
        var fontSize16 = new FontSize { Val = "24" };
        var fontSizeComplexScript16 = new FontSizeComplexScript { Val = "24" };

        styleRunProperties25.Append(runFonts54);
        styleRunProperties25.Append(color26);
        styleRunProperties25.Append(fontSize16);
        styleRunProperties25.Append(fontSizeComplexScript16);

        style28.Append(styleName63);
        style28.Append(basedOn63);
        style28.Append(linkedStyle25);
        style28.Append(uIPriority26);
        style28.Append(rsid14);
        style28.Append(styleRunProperties25);

        // Partner of heading 4: ID "40", linked to "4". Like its paragraph style it sets no size.
        // The two inherit size from different bases ("a0" here, "a" there), so their sizes match
        // only if those bases agree.
        var style29 = new Style { Type = StyleValues.Character, StyleId = "40", CustomStyle = true };
        var styleName64 = new StyleName { Val = "見出し 4 (文字)" };
        var basedOn64 = new BasedOn { Val = "a0" };
        var linkedStyle26 = new LinkedStyle { Val = "4" };
        var uIPriority27 = new UIPriority { Val = 9 };
        var rsid15 = new Rsid { Val = "00653AB9" };

        var styleRunProperties26 = new StyleRunProperties();
        var runFonts55 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color27 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties26.Append(runFonts55);
        styleRunProperties26.Append(color27);

        style29.Append(styleName64);
        style29.Append(basedOn64);
        style29.Append(linkedStyle26);
        style29.Append(uIPriority27);
        style29.Append(rsid15);
        style29.Append(styleRunProperties26);

        // Partner of heading 5: ID "50", linked to "5", with fonts and colour only.
        var style30 = new Style { Type = StyleValues.Character, StyleId = "50", CustomStyle = true };
        var styleName65 = new StyleName { Val = "見出し 5 (文字)" };
        var basedOn65 = new BasedOn { Val = "a0" };
        var linkedStyle27 = new LinkedStyle { Val = "5" };
        var uIPriority28 = new UIPriority { Val = 9 };
        var rsid16 = new Rsid { Val = "00653AB9" };

        var styleRunProperties27 = new StyleRunProperties();
        var runFonts56 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color28 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties27.Append(runFonts56);
        styleRunProperties27.Append(color28);

        style30.Append(styleName65);
        style30.Append(basedOn65);
        style30.Append(linkedStyle27);
        style30.Append(uIPriority28);
        style30.Append(rsid16);
        style30.Append(styleRunProperties27);

        // Partner of heading 6: ID "60", linked to "6", with fonts and colour only.
        var style31 = new Style { Type = StyleValues.Character, StyleId = "60", CustomStyle = true };
        var styleName66 = new StyleName { Val = "見出し 6 (文字)" };
        var basedOn66 = new BasedOn { Val = "a0" };
        var linkedStyle28 = new LinkedStyle { Val = "6" };
        var uIPriority29 = new UIPriority { Val = 9 };
        var rsid17 = new Rsid { Val = "00653AB9" };

        var styleRunProperties28 = new StyleRunProperties();
        var runFonts57 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color29 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties28.Append(runFonts57);
        styleRunProperties28.Append(color29);

        style31.Append(styleName66);
        style31.Append(basedOn66);
        style31.Append(linkedStyle28);
        style31.Append(uIPriority29);
        style31.Append(rsid17);
        style31.Append(styleRunProperties28);

        // Partner of heading 7: ID "70", linked to "7", with fonts and colour only.
        var style32 = new Style { Type = StyleValues.Character, StyleId = "70", CustomStyle = true };
        var styleName67 = new StyleName { Val = "見出し 7 (文字)" };
        var basedOn67 = new BasedOn { Val = "a0" };
        var linkedStyle29 = new LinkedStyle { Val = "7" };
        var uIPriority30 = new UIPriority { Val = 9 };
        var rsid18 = new Rsid { Val = "00653AB9" };

        var styleRunProperties29 = new StyleRunProperties();
        var runFonts58 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color30 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties29.Append(runFonts58);
        styleRunProperties29.Append(color30);

        style32.Append(styleName67);
        style32.Append(basedOn67);
        style32.Append(linkedStyle29);
        style32.Append(uIPriority30);
        style32.Append(rsid18);
        style32.Append(styleRunProperties29);

        // Partner of heading 8: ID "80", linked to "8", with fonts and colour only.
        var style33 = new Style { Type = StyleValues.Character, StyleId = "80", CustomStyle = true };
        var styleName68 = new StyleName { Val = "見出し 8 (文字)" };
        var basedOn68 = new BasedOn { Val = "a0" };
        var linkedStyle30 = new LinkedStyle { Val = "8" };
        var uIPriority31 = new UIPriority { Val = 9 };
        var rsid19 = new Rsid { Val = "00653AB9" };

        var styleRunProperties30 = new StyleRunProperties();
        var runFonts59 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color31 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties30.Append(runFonts59);
        styleRunProperties30.Append(color31);

        style33.Append(styleName68);
        style33.Append(basedOn68);
        style33.Append(linkedStyle30);
        style33.Append(uIPriority31);
        style33.Append(rsid19);
        style33.Append(styleRunProperties30);

        // Partner of heading 9: ID "90", linked to "9". Across all nine pairs, the character ID is
        // the paragraph ID followed by a zero.
        var style34 = new Style { Type = StyleValues.Character, StyleId = "90", CustomStyle = true };
        var styleName69 = new StyleName { Val = "見出し 9 (文字)" };
        var basedOn69 = new BasedOn { Val = "a0" };
        var linkedStyle31 = new LinkedStyle { Val = "9" };
        var uIPriority32 = new UIPriority { Val = 9 };
        var rsid20 = new Rsid { Val = "00653AB9" };

        var styleRunProperties31 = new StyleRunProperties();
        var runFonts60 = new RunFonts
            { AsciiTheme = ThemeFontValues.MajorHighAnsi, HighAnsiTheme = ThemeFontValues.MajorHighAnsi, EastAsiaTheme = ThemeFontValues.MajorEastAsia, ComplexScriptTheme = ThemeFontValues.MajorBidi };
        var color32 = new Color { Val = "000000", ThemeColor = ThemeColorValues.Text1 };

        styleRunProperties31.Append(runFonts60);
        styleRunProperties31.Append(color32);

        style34.Append(styleName69);
        style34.Append(basedOn69);
        style34.Append(linkedStyle31);
        style34.Append(uIPriority32);
        style34.Append(rsid20);
        style34.Append(styleRunProperties31);

        // Yielded in the same level order as the paragraph styles, so the nth item of this group
        // pairs with the nth item of the first.
        yield return style26;
        yield return style27;
        yield return style28;
        yield return style29;
        yield return style30;
        yield return style31;
        yield return style32;
        yield return style33;
        yield return style34;
    }
}
