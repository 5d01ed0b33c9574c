/*
 * Offers existing .txt files for loading and reads them as plain text. GetCompatibilityAsync
 * answers from the file's presence and extension alone. Load guesses the file's encoding from its
 * bytes, reads the whole file with that encoding, and hands the text and encoding on as
 * PlainTextDocumentData.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Options;
using UtfUnknown;
using Microsoft.Extensions.Options;

namespace Cydevex.JukeDoX4.Documents.Text;

/// <summary>
/// テキストドキュメントを読み込む機能を提供します
/// </summary>
public sealed class TextDocumentLoader : IDocumentDataLoader
{
    private readonly IOptionsMonitor<TextDocumentLoaderSetting> _loaderOptionOwner;

    private readonly CompositeDisposable _d = new();

    public TextDocumentLoader(IOptionsMonitor<TextDocumentLoaderSetting> loaderOptionOwner)
    {
        _loaderOptionOwner = loaderOptionOwner;
    }

    /// <inheritdoc />
    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
    {
        if (!File.Exists(path)) return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());

        if (path.AsFilePath().ExtensionEquals(".txt"))
        {
            // The overwrite flag is read from the option monitor's current value at each call, so
            // a changed setting takes effect on the next check.
            return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities([
                new DocumentDataCompatibility(new DocumentOrigin(path), 6 * 1024 * 1024, _loaderOptionOwner.CurrentValue.AllowOverWrite)
            ]));
        }

        return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());
    }

    /// <inheritdoc />
    public async ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        var result = CharsetDetector.DetectFromFile(documentOrigin.FilePath);
        // Either step can be null when no encoding is recognised; the read then falls back to
        // Encoding.Default, but the null is still what is passed on with the text.
        var encoding = result?.Detected?.Encoding;
        // ASCII is a subset of UTF-8: an ASCII-only file is kept as UTF-8 without a BOM, so the
        // same bytes load and text added later survives the save.
        if (encoding?.CodePage == Encoding.ASCII.CodePage) encoding = new UTF8Encoding(false);

        var text = await File.ReadAllTextAsync(documentOrigin.FilePath, encoding ?? Encoding.Default, cancellationToken);
        return new PlainTextDocumentData(documentOrigin, text, encoding);
    }
}
