/*
 * Offers existing files that XlsxApi accepts as spreadsheets and loads them into tables with their
 * metadata and rubies. Load first checks for encryption and, if needed, prompts for a password
 * until one verifies or the user stops retrying; only then does it read on a worker thread. The
 * read opens one stream, plain or decrypting, and parses it twice: first as an Open XML package
 * for metadata and rubies, then as a ClosedXML workbook for tables. A null result means no usable
 * password was obtained.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.OpenXml.Encryption;
using Cydevex.Documents.Xlsx;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Microsoft.Extensions.Options;

namespace Cydevex.JukeDoX4.Documents.Xlsx;

/// <summary>
/// テーブル計算ドキュメントを読み込みます
/// </summary>
public sealed class TableXlsxDocumentLoader : IDocumentDataLoader
{
    private readonly IOptionsMonitor<DocumentLoadOption> _loaderOptionProvider;
    private readonly IPasswordUserInteraction _passwordUserInteraction;
    private readonly IRetryUserInteraction _retryUserInteraction;
    private readonly CompositeDisposable _d = [];

    public TableXlsxDocumentLoader(IOptionsMonitor<DocumentLoadOption> loaderOptionProvider, IPasswordUserInteraction passwordUserInteraction, IRetryUserInteraction retryUserInteraction)
    {
        _loaderOptionProvider = loaderOptionProvider;
        _passwordUserInteraction = passwordUserInteraction;
        _retryUserInteraction = retryUserInteraction;
    }

    /// <inheritdoc />
    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
    {
        if (!File.Exists(path)) return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());
        if (XlsxApi.IsSupported(path))
        {
            // Unlike the text loader, this loader always reports overwrite as not allowed.
            return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities([
                new DocumentDataCompatibility(new DocumentOrigin(path), 6 * 1024 * 1024, false)
            ]));
        }

        return new ValueTask<DocumentDataCompatibilities>(new DocumentDataCompatibilities());
    }

    /// <inheritdoc />
    public async ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        var file = documentOrigin.FilePath;
        // Password prompts run on the caller's thread before Task.Run; the token only keeps the
        // read from starting if it is already cancelled, and does not stop it midway.
        if (TryPassword(file, out var password))
        {
            return await Task.Run(() => ReadXlsxFile(file, password), cancellationToken);
        }

        return null;
    }

    private MultiTableDocumentData ReadXlsxFile(string file, string? password)
    {
        var origin = new DocumentOrigin(file);
        // The one stream serves both parses and is disposed after the second; each helper rewinds
        // it first, so each parse starts at the beginning of the file.
        using var source = OpenRead(file, password);
        var (metaData, rubies) = SpreadsheetDocument(source);
        var tables = Table(source);
        return new MultiTableDocumentData(origin, tables, metaData, rubies);
    }

    private static (IMetadata[] MetaData, IRuby[] Rubies) SpreadsheetDocument(Stream source)
    {
        source.Seek(0, SeekOrigin.Begin);
        using var w = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(source, false);
        // ToArray forces the results while the package is still open, before the using disposes
        // it.
        var metaData = XlsxApi.GetMetaData(w).ToArray();
        var rubies = XlsxApi.GetRubies(w).ToArray();
        return (metaData, rubies);
    }

    private static ObservableTable[] Table(Stream source)
    {
        source.Seek(0, SeekOrigin.Begin);
        using var wb = new XLWorkbook(source);
        // Here too, the tables are materialised before the workbook is disposed.
        var tables = XlsxApi.GetTables(wb).ToArray();
        return tables;
    }
    
    /// <summary>
    /// ストリームを開きます。暗号化されている場合はパスワードを使ってストリームを開きます
    /// </summary>
    /// <param name="file"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    private Stream OpenRead(string file, string? password)
    {
        // A null password is how TryPassword reports an unencrypted file.
        if (password is null)
        {
            return File.OpenRead(file);
        }

        return new ReadOnlyEncryptedOpenXmlStream(file, password);
    }

    /// <summary>
    /// ファイルの暗号化を確認してパスワードが必要な場合に入力を促します
    /// </summary>
    /// <param name="file"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    private bool TryPassword(string file, out string? password)
    {
        if (!XlsxApi.IsEncrypted(file))
        {
            password = null;
            return true;
        }
        
        // Each pass prompts once. Cancelling the prompt or entering a wrong password asks whether
        // to retry; yes loops and no gives false. Example: a wrong password, then retry, then the
        // right password returns true with the second entry.
        while (true)
        {
            var pass = _passwordUserInteraction.GetPassword("パスワード入力", $"ファイル {file} を開くにはパスワードが必要です。");
            if (pass is null)
            {
                if (_retryUserInteraction.Retry("パスワードが入力されませんでした。やり直しますか？"))
                {
                    continue;
                }
                password = null;
                return false;
            }

            // Checking here means a wrong password is caught before any read, not as a failure
            // inside ReadXlsxFile.
            if (XlsxApi.VerifyPassword(file, pass))
            {
                password = pass;
                return true;
            }

            if (!_retryUserInteraction.Retry("パスワードが間違っています。やり直しますか？"))
            {
                break;
            }
        }

        password = null;
        return false;
    }
}
