/*
 * Exercises the Docx reading and writing API on documents that OpenXmlTestFiles builds in memory.
 * The read test turns one document into the outline model, metadata, rubies and HTML; the
 * round-trip test serializes an OutlineDocumentData to a temporary file and deserializes it again.
 * The remaining tests use a styled document to check that default paragraph properties resolve,
 * that spacing, strike decorations, page breaks and table borders become CSS under two cultures,
 * and that a body-text outline level opens no chapter.
 */
using AngleSharp.Css.Dom;
using AngleSharp.Dom;
using System.Globalization;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.Docx;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Extensions.IO;

namespace JukeDoX4.Tests.OpenXml;

public class DocxTests
{
    [Fact]
    public void ReadsDocxIntoOutlineAndHtml()
    {
        using var stream = new MemoryStream(OpenXmlTestFiles.CreateDocx());
        using var document = WordprocessingDocument.Open(stream, false);

        // Only entries with a level are chapters; text before the first heading comes without one
        // and is filtered out.
        var chapters = DocxApi.ConvertToModel(document).EnumerateChapters().Where(x => x.Level is not null).ToArray();
        Assert.Equal(["第一章", "第二章"], chapters.Select(x => x.Title));
        Assert.Contains("漢字を読む。", chapters[0].ToString());
        Assert.Contains("二つ目。", chapters[1].ToString());
        // The metadata must come out in this order: title, creator, keywords.
        Assert.Equal([("title", "題名"), ("creator", "作者"), ("keywords", "鍵")], DocxApi.GetMetaData(document).Select(x => (x.Name, x.Value)));
        Assert.Equal(("漢字", "かんじ"), DocxApi.GetRubies(document).Select(x => (x.RubyBase, x.RubyContent)).Single());

        var html = DocxApi.ConvertToHtml(document);
        Assert.Equal(["第一章", "第二章"], html.QuerySelectorAll("h1").Select(x => x.TextContent));
        Assert.Equal("かんじ", html.QuerySelector("ruby rt")!.TextContent);
        // 25% black over a white fill.
        Assert.Contains("rgba(191, 191, 191, 1)", html.QuerySelectorAll("p").First(x => x.TextContent == "本文です。").GetAttribute("style"));
    }

    [Fact]
    public async Task WritesDocxAndReadsItBack()
    {
        var directory = Directory.CreateTempSubdirectory();
        try
        {
            var file = Path.Combine(directory.FullName, "out.docx");
            // Two level-1 chapters, one metadata item and one ruby; the trailing null is passed
            // for the last parameter.
            using var data = new OutlineDocumentData(
                new DocumentOrigin(file),
                [new TextChapterSource("第一章\n本文です。", 1, "第一章"), new TextChapterSource("第二章\n二つ目。", 1, "第二章")],
                [new SimpleMetadata("title", "題名")],
                [new SimpleRuby("漢字", "かんじ")],
                null);
            var serializer = new DocxOutlineDocumentDataContentSerializer();
            await serializer.Serialize(file, data, CancellationToken.None);

            // The two nulls are passed to Deserialize's second and third parameters.
            using var back = await serializer.Deserialize(file, null, null, CancellationToken.None);
            var chapters = back!.Chapters.Where(x => x.ChapterLevel.Value is not null).ToArray();
            Assert.Equal([(1, "第一章"), (1, "第二章")], chapters.Select(x => (x.ChapterLevel.Value, x.ChapterName.Value)));
            Assert.Contains("本文です。", chapters[0].ChapterContent.Value);
            Assert.Equal(("title", "題名"), back.Metadata.Select(x => (x.Name, x.Value)).Single());
            Assert.Equal(("漢字", "かんじ"), back.Rubies.Select(x => (x.RubyBase, x.RubyContent)).Single());

            // The read must not keep the file open: saving to the same path again succeeds.
            await serializer.Serialize(file, back, CancellationToken.None);
        }
        finally
        {
            directory.Delete(true);
        }
    }

    [Fact]
    public void ResolvesDocumentDefaultsForParagraphWithoutProperties()
    {
        using var stream = new MemoryStream(OpenXmlTestFiles.CreateStyledDocx());
        using var document = WordprocessingDocument.Open(stream, false);
        // The first paragraph of the styled document carries no properties, so every value below
        // has to come from the document defaults.
        var bare = document.MainDocumentPart!.Document.Body!.Elements<W.Paragraph>().First();

        Assert.NotNull(bare.ResolveJustification());
        Assert.NotNull(bare.ResolveKeepNext());
        Assert.NotNull(bare.ResolveTextAlignment());
    }

    /// <summary>
    /// de-DE writes decimals with a comma, so running both cultures checks that CSS values such as
    /// "24pt" are written the same in either.
    /// </summary>
    [Theory]
    [InlineData("ja-JP")]
    [InlineData("de-DE")]
    public void ConvertsSpacingDecorationAndTableBordersToCss(string culture)
    {
        using var stream = new MemoryStream(OpenXmlTestFiles.CreateStyledDocx());
        using var document = WordprocessingDocument.Open(stream, false);
        // The culture is process-visible state, so it is restored in finally even when an
        // assertion fails.
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            var html = DocxApi.ConvertToHtml(document);
            Assert.Equal("24pt", html.QuerySelectorAll("p").First(x => x.TextContent == "段落前").GetStyle().GetPropertyValue("margin-top"));
            Assert.Contains("line-through", html.QuerySelectorAll("span").First(x => x.TextContent == "消して下線").GetAttribute("style"));
            Assert.Contains("line-through", html.QuerySelectorAll("span").First(x => x.TextContent == "消して波線").GetAttribute("style"));
            // A page break before the paragraph must become break-before: page.
            Assert.Equal("page", html.QuerySelectorAll("p").First(x => x.TextContent == "改ページ").GetStyle().GetPropertyValue("break-before"));
            Assert.Contains("border-right", html.QuerySelector("td")!.GetAttribute("style"));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void BodyTextOutlineLevelOpensNoChapter()
    {
        using var stream = new MemoryStream(OpenXmlTestFiles.CreateStyledDocx());
        using var document = WordprocessingDocument.Open(stream, false);

        // The styled document's headings use the body-text outline level, so the chapter list must
        // be empty.
        var chapters = DocxApi.ConvertToModel(document).EnumerateChapters().Where(x => x.Level is not null);
        Assert.Empty(chapters);
    }
}
