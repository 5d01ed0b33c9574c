#region usings

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using AngleSharp.Html.Dom;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.Docx.CustomProperties;
using Cydevex.Documents.Docx.Extensions.OpenXml;
using Cydevex.Documents.Docx.HtmlConversion;
using Cydevex.Documents.Docx.ModelConversion;
using Cydevex.Documents.Docx.TextConversion;
using Cydevex.Documents.OpenXml;
using Cydevex.Documents.OpenXml.Encryption;
using Microsoft.Extensions.Logging;

#endregion

namespace Cydevex.Documents.Docx;

/// <summary>
/// Docx
/// Provides APIs for building the document.
/// Format specifications based on Microsoft Word.
/// </summary>
public static class DocxApi
{
    private static readonly ILogger Logger = LogManager.CreateLogger("DocxApi");

    /// <summary>
    /// Whether the file is supported.
    /// </summary>
    /// <param name="path">target file.</param>
    /// <returns>true:supported</returns>
    public static bool IsSupported(string path)
        => StringComparer.InvariantCultureIgnoreCase.Equals(Path.GetExtension(path), ".docx");

    /// <summary>
    /// Check whether the specified file is encrypted.
    /// </summary>
    /// <param name="path">Target file path.</param>
    /// <returns>true if file is encrypted</returns>
    public static bool IsEncrypted(string path)
    {
        try
        {
            // An encrypted document is stored as an OLE compound file rather than a zip package,
            // so this format check serves as the encryption test.
            return OpenXmlDocument.IsOleCfs(path);
        }
        catch (Exception e)
        {
            // Any failure while probing, for example a missing or locked file, is logged at debug
            // level and the file is reported as not encrypted.
            Logger.OnDebug()?.LogDebug(e, "{0}", CallerInfo.Here());
            return false;
        }
    }
    
    /// <summary>
    /// Check the password of the target document.
    /// </summary>
    /// <param name="path">Target document path.</param>
    /// <param name="password">password</param>
    /// <returns>true:OK</returns>
    public static bool VerifyPassword(string path, string password)
    {
        try
        {
            // Only a file in the OLE compound format can carry a password, so a plain package
            // never passes verification and false is returned.
            if (OpenXmlDocument.IsOleCfs(path)) return OpenXmlDocument.VerifyPassword(path, password);
        }
        catch (Exception e)
        {
            // Failures are logged at error level and verification reports false, so a corrupt file
            // reads the same as a wrong password.
            Logger.OnError()?.LogError(e, "{0}", CallerInfo.Here());
        }

        return false;
    }

    /// <summary>
    /// Open the document as reading.
    /// </summary>
    /// <param name="file">Target file path.</param>
    /// <param name="password">Password or null.</param>
    /// <returns>Opened document.</returns>
    public static Stream OpenRead(string file, string? password) 
        => password is null ? File.OpenRead(file) : new ReadOnlyEncryptedOpenXmlStream(file, password);

    #region docx to model

    /// <summary>
    /// Converts OpenXML document into document model.
    /// </summary>
    /// <param name="document">OpenXML document</param>
    /// <param name="option">Conversion option.</param>
    /// <returns>Document model.</returns>
    public static DocxDocumentModel ConvertToModel(
        this WordprocessingDocument document,
        ModelConversionOption option = null)
    {
        var modelConversionState = new ModelConversionState(document, option);
        return new ModelDocxConverter()
            .Convert(modelConversionState)
            .Build();
    }

    #endregion

    #region docx to text

    /// <summary>
    /// Converts given document to text.
    /// </summary>
    /// <param name="element">Document OpenXML element.</param>
    /// <returns>docs as text.</returns>
    public static string ConvertToText(this OpenXmlElement element)
    {
        // create text convert instance with basic conversion options
        var textConvertState = new TextConversionState();
        textConvertState.Initialize(element);
        return new TextDocxConverter()
            .Convert(textConvertState)
            .ToString();
    }

    #endregion

    #region docx to html

    /// <summary>
    /// Convert to html document.
    /// </summary>
    /// <param name="document">sorce document.</param>
    /// <returns>AngleSharp html document.</returns>
    public static IHtmlDocument ConvertToHtml(this WordprocessingDocument document)
    {
        var htmlConversionState = new HtmlConversionState(document);
        return new HtmlDocxConverter()
            .Convert(htmlConversionState)
            .Generate();
    }

    #endregion

    #region read wordprocessing meta

    /// <summary>
    /// Gets Metadata from OpenXML document.
    /// Core Properties and Custom Properties will be returned as a collection.
    /// </summary>
    /// <param name="document">OpenXML document.</param>
    /// <returns>Metadata collection.</returns>
    public static IEnumerable<IMetadata> GetMetaData(this WordprocessingDocument document)
    {
        // A document without a core properties part contributes no core entries instead of
        // failing.
        var coreProperties = document.CoreFilePropertiesPart?.ReadProperties() ?? Array.Empty<IMetadata>();
        var customProperties = MetadataCustomProperty.Read(document);
        // Core properties come first in the sequence, so when a name also appears among the custom
        // properties, the core value is the one kept by Distinct.
        return coreProperties
            .Concat(customProperties)
            .Distinct(x => x.Name)
            .ToArray();
    }

    #endregion

    #region read wordprocessing rubies

    /// <summary>
    /// Read rubies from document.
    /// </summary>
    /// <param name="document">source document</param>
    /// <returns>list of IRuby.</returns>
    public static IEnumerable<IRuby> GetRubies(this WordprocessingDocument document)
    {
        var wr = document.ReadRubies();
        var crs = RubyCustomProperty.Read(document);
        // Rubies read from the document body take precedence over those from custom properties
        // that share the same base text.
        return wr
            .Concat<IRuby>(crs)
            .Distinct(x=>x.RubyBase)
            .ToArray();
    }

    #endregion

    #region write wordprocessing document

    /// <summary>
    /// Writes wordprocessing document as Docx.
    /// </summary>
    /// <param name="stream">target stream</param>
    /// <param name="chapters">chapters</param>
    /// <param name="metadata">docs meta data</param>
    /// <param name="rubies">docs ruby collection</param>
    public static void Create(
        Stream stream,
        IEnumerable<TextChapter> chapters,
        IEnumerable<IMetadata> metadata,
        IEnumerable<IRuby> rubies)
    {
        // The package writes into the caller's stream; the caller still owns that stream and has
        // to rewind or dispose it.
        using var wordDocument = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);

        // Add a main document part. 
        var mainPart = wordDocument.AddMainDocumentPart();

        // Add the style definitions part.
        var styleDefinitionsPart = mainPart.AddNewPart<StyleDefinitionsPart>();
        AddStyles(styleDefinitionsPart);

        // Create the document structure and add some text.
        mainPart.Document = new Document(); 
        // The body is assigned to the document and kept as a local in one statement, so paragraphs
        // are appended straight onto the document's body.
        var body = mainPart.Document.Body = new Body();

        foreach (var chapter in chapters)
        {
            foreach (var paragraph in EnumerateChapterContent(chapter))
            {
                body.AppendChild(paragraph);
            }
        }

        // Metadata and rubies are also stored as custom properties, which lets GetMetaData and
        // GetRubies read them back from the file.
        MetadataCustomProperty.Write(wordDocument, metadata);
        RubyCustomProperty.Write(wordDocument, rubies);

        // Save runs before disposal so that every part is flushed into the stream.
        wordDocument.Save();
    }

    /// <summary>
    /// Setting docx style.
    /// </summary>
    /// <param name="styleDefinitionsPart">Document style part.</param>
    private static void AddStyles(StyleDefinitionsPart styleDefinitionsPart)
    {
        // Font sizes are in half-points, so 21 is 10.5pt and 22 is 11pt for complex scripts.
        styleDefinitionsPart.Styles = new Styles(
            new DocDefaults(
                new ParagraphPropertiesDefault(new ParagraphPropertiesBaseStyle()),
                new RunPropertiesDefault(
                    new RunPropertiesBaseStyle
                    {
                        Kern = new Kern { Val = 2 },
                        FontSize = new FontSize { Val = "21" },
                        FontSizeComplexScript = new FontSizeComplexScript { Val = "22" }
                    })),
            DocxDefaultStyles.GenerateLatentStyles(),
            new Style(
                new StyleParagraphProperties(
                    new WidowControl { Val = OnOffValue.FromBoolean(false) },
                    new Justification { Val = JustificationValues.Both }))
            {
                // The style ids a, a0, a1 and a2 hold the defaults for paragraph, character, table
                // and numbering styles; other content can refer to them by these ids.
                Type = StyleValues.Paragraph,
                Default = OnOffValue.FromBoolean(true),
                StyleId = "a",
                StyleName = new StyleName { Val = "Normal" },
                PrimaryStyle = new PrimaryStyle()
            },
            new Style(
                    new SemiHidden(),
                    new UnhideWhenUsed())
            {
                Type = StyleValues.Character,
                Default = OnOffValue.FromBoolean(true),
                StyleId = "a0",
                StyleName = new StyleName { Val = "Default Paragraph Font" },
                UIPriority = new UIPriority { Val = 1 },
            },
            new Style(
                    new StyleTableProperties(
                        new TableIndentation
                        {
                            Width = 0,
                            Type = TableWidthUnitValues.Dxa
                        },
                        new TableCellMarginDefault(
                            new TopMargin
                                {
                                    Width = "0",
                                    Type = TableWidthUnitValues.Dxa
                                },
                            new TableCellLeftMargin
                            {
                                Width = 108,
                                Type = TableWidthValues.Dxa
                            }, 
                            new BottomMargin
                            {
                                Width = "0",
                                Type = TableWidthUnitValues.Dxa
                            }, 
                            new TableCellRightMargin
                            {
                                Width = 108,
                                Type = TableWidthValues.Dxa
                            })),
                    new SemiHidden(),
                    new UnhideWhenUsed())
            {
                // The table cell margins are 108 dxa, that is twips: 108 / 1440 inch is 0.075 inch
                // on the left and on the right.
                Type = StyleValues.Table,
                Default = OnOffValue.FromBoolean(true),
                StyleId = "a1",
                StyleName = new StyleName { Val = "Normal Table" },
                UIPriority = new UIPriority { Val = 99 },
            },
            new Style(
                    new SemiHidden(),
                    new UnhideWhenUsed())
            {
                Type = StyleValues.Numbering,
                Default = OnOffValue.FromBoolean(true),
                StyleId = "a2",
                StyleName = new StyleName { Val = "No List" },
                UIPriority = new UIPriority { Val = 99 }
            });
    }

    /// <summary>
    /// Enumerates paragraphs depending on the chapter.
    /// </summary>
    /// <param name="chapter">chapter</param>
    /// <returns>paragraph collection</returns>
    private static IEnumerable<Paragraph> EnumerateChapterContent(TextChapter chapter)
    {
        // The content value is dereferenced with the null-forgiving operator, so a chapter whose
        // content is null is not guarded against here.
        var content = chapter.ChapterContent.Value!;
        // A chapter with a level is treated as a heading chapter: leading whitespace is stripped
        // and only its first paragraph gets the outline level and the chaptername attribute. A
        // chapter without a level produces plain paragraphs only.
        var trimStart = chapter.ChapterLevel.Value.HasValue;
        if (trimStart) content = content.TrimStart();
        // Each paragraph is one piece of the content as cut at new lines, and each piece is
        // trimmed at its end before it becomes a run of text.
        foreach (var span in TextFinders.NewLineFinder.Cut(content, false, true, false))
        {
            var paragraphProperties = new ParagraphProperties();
            if (trimStart)
            {
                var level = chapter.ChapterLevel.Value!.Value;
                // Outline levels are clamped into 0..9 before being written, so 12 becomes 9 and
                // -3 becomes 0; the nested ternary checks the lower bound first.
                level = level <= 0 ? 0 : level >= 9 ? 9 : level; // 0 <= level <= 9
                paragraphProperties.OutlineLevel = new OutlineLevel { Val = level };
                // The chapter name is stored as an extra attribute with an empty namespace on the
                // paragraph properties, next to the outline level.
                paragraphProperties.SetAttribute(new OpenXmlAttribute("chaptername", "", chapter.ChapterName.Value!));
                // Clearing the flag after the first paragraph keeps the heading properties off
                // every later paragraph of the same chapter.
                trimStart = false;
            }

            yield return new Paragraph(
                new Run(
                    new Text(span.Value.TrimEnd())))
            {
                ParagraphProperties = paragraphProperties
            };
        }
    }
    #endregion
}
