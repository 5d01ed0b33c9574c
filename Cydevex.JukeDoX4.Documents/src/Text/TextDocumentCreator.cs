using System.Threading;
using System.Threading.Tasks;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.Text;

/// <summary>
/// テキストドキュメントを作成する機能を提供します
/// </summary>
public sealed class TextDocumentCreator : IDocumentCreator
{
    /// <inheritdoc />
    public bool IsSupported(string extension)
    {
        // Matches ".txt" in any letter case, and ".csv", whose text the CSV loader reads as a table;
        // the extension must include the leading dot.
        return extension.Equals(".txt", System.StringComparison.InvariantCultureIgnoreCase)
            || extension.Equals(".csv", System.StringComparison.InvariantCultureIgnoreCase);
    }

    /// <inheritdoc />
    public async ValueTask<DocumentOrigin> Create(string path, object? content, CancellationToken cancellationToken)
    {
        // Content that is not a string is passed as null, giving an empty file.
        await TextFileFactory.Create(path, content as string, cancellationToken);
        return new DocumentOrigin(path);
    }
}
