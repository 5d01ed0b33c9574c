/*
 * Round-trips the presentation from OpenXmlTestFiles.CreatePptx. Slide 256's note and shape texts
 * are read first. The note and shape 3's text are then edited in place in a writable stream,
 * saved, and read again from a copy of the saved bytes. The second test puts an empty paragraph
 * first in shape 3's body and checks that an edit whose first text is empty still writes the texts
 * after it.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.Pptx.Editing;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Documents.Pptx.Reading;
using Cydevex.Documents.Pptx.Types;

namespace JukeDoX4.Tests.OpenXml;

public class PptxTests
{
    [Fact]
    public void ReadsSlideTextsAndNotesThenEditsAndSaves()
    {
        var stream = new MemoryStream();
        stream.Write(OpenXmlTestFiles.CreatePptx());
        // The reader works on its own copy of the bytes, which leaves stream free for the edit
        // below.
        using (var reader = new PptxReader(new MemoryStream(stream.ToArray())))
        {
            var slide = Assert.Single(reader.PresentationDocument.GetSlideInfo());
            Assert.Equal(new SlideNote(256, "ノート"), slide.SlideNote);
            // Shape 3's two paragraphs come back as two texts, joined here with a slash.
            Assert.Equal([(2u, "タイトル"), (3u, "一行目/二行目")], slide.Shapes.Select(x => (x.Id!.Value, string.Join("/", x.Texts))));
        }

        using (var document = PresentationDocument.Open(stream, true))
        {
            Assert.True(PresentationDocumentEditingExtensions.EditNote(document, 256u, "新しいノート"));
            Assert.True(PresentationDocumentEditingExtensions.EditShapeText(document, 256u, new ShapeInfo(3, ["変更一", "変更二"]), new ShapeTextEditOption()));
            PresentationDocumentEditingExtensions.Save(document);
        }

        using (var document = PresentationDocument.Open(new MemoryStream(stream.ToArray()), false))
        {
            Assert.Equal("新しいノート", document.GetSlideNote(256).Note);
            Assert.Equal(["変更一", "変更二"], document.GetSlideInfo().Single().Shapes.Single(x => x.Id == 3).Texts);
        }
    }

    [Fact]
    public void A_shape_text_edit_goes_on_past_an_empty_paragraph()
    {
        var stream = new MemoryStream();
        stream.Write(OpenXmlTestFiles.CreatePptx());
        using (var document = PresentationDocument.Open(stream, true))
        {
            // The second text body among the slide's descendants belongs to shape 3; the first
            // belongs to the title shape.
            var body = document.PresentationPart!.SlideParts.Single().Slide.Descendants<DocumentFormat.OpenXml.Presentation.TextBody>().ElementAt(1);
            body.InsertBefore(new DocumentFormat.OpenXml.Drawing.Paragraph(), body.GetFirstChild<DocumentFormat.OpenXml.Drawing.Paragraph>());
            // The empty first text lines up with the empty paragraph inserted above.
            Assert.True(PresentationDocumentEditingExtensions.EditShapeText(document, 256u, new ShapeInfo(3, ["", "変更一", "変更二"]), new ShapeTextEditOption()));
            PresentationDocumentEditingExtensions.Save(document);
        }

        using var saved = PresentationDocument.Open(new MemoryStream(stream.ToArray()), false);
        Assert.Equal(["", "変更一", "変更二"], saved.GetSlideInfo().Single().Shapes.Single(x => x.Id == 3).Texts);
    }
}
