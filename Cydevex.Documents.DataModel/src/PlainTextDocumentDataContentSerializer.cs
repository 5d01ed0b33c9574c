/*
 * Writes plain-text and outline document data to files and reads files back as plain-text data.
 * The general Serialize checks the runtime type: plain text goes to the typed overload, which
 * writes in the data's own encoding, outline data is written as UTF-8, and anything else throws.
 * Deserialize detects the file's charset and stores it with the text, so a later save reuses it.
 */
using Cydevex.Extensions.IO;
using System.Text;
using UtfUnknown;

namespace Cydevex.Documents.DataModel;

public sealed class PlainTextDocumentDataContentSerializer
{
    public async ValueTask Serialize(string destination, IDocumentData content, CancellationToken cancellationToken)
    {
        if (content is PlainTextDocumentData plainText)
        {
            await Serialize(destination, plainText, cancellationToken);
            return;
        }

        if (content is OutlineDocumentData outlineDocumentData)
        {
            PathHelper.AsFilePath(destination).EnsureParentDirectoryExists();
            await File.WriteAllTextAsync(destination, outlineDocumentData.All.Value, Encoding.UTF8, cancellationToken);

            return;
        }

        // Any other IDocumentData type, and null content, ends here.
        throw new NotSupportedException();
    }

    public async ValueTask Serialize(string destination, PlainTextDocumentData data, CancellationToken cancellationToken)
    {
        PathHelper.AsFilePath(destination).EnsureParentDirectoryExists();
        // Data with no encoding falls back to UTF-8.
        await File.WriteAllTextAsync(destination, data.Content.Value, data.Encoding ?? Encoding.UTF8, cancellationToken);
    }

    public async ValueTask<PlainTextDocumentData> Deserialize(string source, DocumentOrigin? documentOrigin, CancellationToken cancellationToken)
    {
        // Without a given origin, the source path becomes the origin.
        documentOrigin ??= new DocumentOrigin(source, null);

        // If detection finds no charset or no encoding, the platform default is used.
        var encoding = CharsetDetector.DetectFromFile(source)?.Detected?.Encoding ?? Encoding.Default;
        // ASCII is a subset of UTF-8: an ASCII-only file is kept as UTF-8 without a BOM, so text
        // added later survives the save.
        if (encoding.CodePage == Encoding.ASCII.CodePage) encoding = new UTF8Encoding(false);
        var content = await File.ReadAllTextAsync(source, encoding, cancellationToken);
        // The chosen encoding travels with the content, so Serialize writes the file back the same
        // way.
        return new PlainTextDocumentData(documentOrigin, content, encoding);
    }
}
