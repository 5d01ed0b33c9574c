using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Documents.CSV;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.CSV;

/// <summary>
/// CSVドキュメントを表として読み込みます
/// </summary>
public sealed class CsvDocumentLoader : IDocumentDataLoader
{
    /// <inheritdoc />
    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
    {
        if (!File.Exists(path) || !path.AsFilePath().ExtensionEquals(".csv")) return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());

        return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities([
            new DocumentDataCompatibility(new DocumentOrigin(path), 6 * 1024 * 1024, false)
        ]));
    }

    /// <inheritdoc />
    public async ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        // The first line is read as a row like the others, so no line of the file is lost.
        return await CsvTable.ReadAsync(documentOrigin, false, cancellationToken);
    }
}
