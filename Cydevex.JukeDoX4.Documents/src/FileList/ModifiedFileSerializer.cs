/*
 * Writes an edited document to a save path and reads it back. On write, the format comes from the
 * document's runtime type; on read, it comes from the file extension. GetSerializeExtension gives
 * the extension for each type, so a file saved under that name is later read by the matching
 * branch of Deserialize. The three serializer instances are created once and reused for every
 * call.
 */
using Cydevex.Documents.CSV;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.Docx;
using Cydevex.Documents.Xlsx;
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX4.Documents.FileList;

/// <summary>
/// 編集した文書を種類ごとの形式で保存し、読み込みます。テキストは .txt、見出しのある文書は .docx、
/// 複数の表は .xlsx、一つの表は .csv で保存します。
/// </summary>
public sealed class ModifiedFileSerializer : IModifiedFileSerializer
{
    private readonly PlainTextDocumentDataContentSerializer _text = new();
    private readonly DocxOutlineDocumentDataContentSerializer _docx = new();
    private readonly XlsxMultiTableDocumentDataSerializer _xlsx = new();

    /// <inheritdoc />
    public async ValueTask Serialize(string path, IDocumentData data, CancellationToken cancellationToken)
    {
        // The cases are type patterns tried from top to bottom, and the first matching type wins.
        switch (data)
        {
            case PlainTextDocumentData:
                await _text.Serialize(path, data, cancellationToken);
                break;
            case OutlineDocumentData:
                await _docx.Serialize(path, data, cancellationToken);
                break;
            case MultiTableDocumentData:
                await _xlsx.Serialize(path, data, cancellationToken);
                break;
            // A single table goes through the static CsvTable helper instead of a serializer
            // field.
            case SingleTableDocumentData table:
                await CsvTable.WriteAsync(table, path, cancellationToken);
                break;
            default:
                // Any other document type cannot be saved. GetSerializeExtension throws the same
                // exception for it, so neither a name nor a file is produced.
                throw new NotSupportedException();
        }
    }

    /// <inheritdoc />
    public async ValueTask<IDocumentData?> Deserialize(DocumentOrigin documentOrigin, FilePath path, CancellationToken cancellationToken)
    {
        // The saved file's extension decides the format, as GetSerializeExtension chose it.
        var file = path.FullPath!;
        if (path.ExtensionEquals(".txt"))
            return await _text.Deserialize(file, documentOrigin, cancellationToken);
        if (path.ExtensionEquals(".docx"))
            return await _docx.Deserialize(file, documentOrigin, new OutlineDocumentChapterHandler(), cancellationToken);
        if (path.ExtensionEquals(".xlsx"))
            return await _xlsx.Deserialize(file, documentOrigin, cancellationToken);
        // A CSV keeps no header flag, so every line is read back as a row and nothing is dropped.
        if (path.ExtensionEquals(".csv"))
            return await CsvTable.ReadAsync(new DocumentOrigin(file), false, cancellationToken);

        // A file with none of the four extensions gives null rather than an exception, unlike
        // Serialize.
        return null;
    }

    /// <inheritdoc />
    public string GetSerializeExtension(IDocumentData? data) => data switch
    {
        PlainTextDocumentData => ".txt",
        OutlineDocumentData => ".docx",
        MultiTableDocumentData => ".xlsx",
        SingleTableDocumentData => ".csv",
        _ => throw new NotSupportedException(),
    };
}
