/*
 * Reads and writes outline documents as .docx files through DocxApi. Serialization accepts only
 * OutlineDocumentData and writes its chapters, metadata and rubies to a newly created or
 * overwritten file. Deserialization opens the file read-only, collects metadata and rubies, and
 * turns each chapter from the converted model into a TextChapterSource that keeps the chapter's
 * text, level and title.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.Docx;

public sealed class DocxOutlineDocumentDataContentSerializer
{
    public async ValueTask Serialize(string destination, IDocumentData content, CancellationToken cancellationToken)
    {
        if (content is OutlineDocumentData outlineDocumentData)
        {
            await Serialize(destination, outlineDocumentData, cancellationToken);
            return;
        }

        // Any document data other than OutlineDocumentData ends here.
        throw new NotSupportedException();
    }

    public async ValueTask Serialize(string destination, OutlineDocumentData content,
        CancellationToken cancellationToken)
    {
        // FileMode.Create does not create folders, so the parent directory is made first; an
        // existing file at the destination is overwritten.
        PathHelper.AsFilePath(destination).EnsureParentDirectoryExists();

        await using (var stream = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
        {
            DocxApi.Create(stream,
                content.Chapters,
                content.Metadata,
                content.Rubies);
        }
    }

    public ValueTask<OutlineDocumentData?> Deserialize(string source, DocumentOrigin? documentOrigin,
        IOutlineDocumentChapterHandler? chapterHandler, CancellationToken cancellationToken)
    {
        // Without a given origin, the source path itself becomes the origin.
        documentOrigin ??= new DocumentOrigin(source, null);
        // The document is disposed when the method returns, so each query below is materialized
        // with ToArray while it is still open.
        using var document = WordprocessingDocument.Open(source, false);

        var metadata = DocxApi
            .GetMetaData(document)
            .ToArray();

        var rubies = DocxApi
            .GetRubies(document)
            .ToArray();

        var chapters = DocxApi
            .ConvertToModel(document)
            .EnumerateChapters()
            .Select(x => new TextChapterSource(x.ToString(), x.Level, x.Title, false, false, true))
            .ToArray();

        return ValueTask.FromResult<OutlineDocumentData?>(new OutlineDocumentData(documentOrigin, chapters, metadata,
            rubies, chapterHandler));
    }
}
