/*
 * Reads a PDF file into an outline document whose chapters come from the PDF's bookmarks, or from
 * its pages when it has none. GetCompatibilityAsync accepts only an existing file with a .pdf
 * extension. Load first goes through TryPassword, which prompts for a password only when the file
 * is encrypted and repeats the prompt while the user chooses to retry. It then reads the file with
 * the current PDF settings and converts the result into chapters. When the password step fails,
 * Load returns null instead of a document.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.PDF;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Documents.PDF;

/// <summary>
/// PDF で保存されたファイルを読み込む
/// </summary>
public sealed class PdfDocumentLoader : IDocumentDataLoader
{
    private readonly CompositeDisposable _d = new();
    /// <summary>
    /// Both option monitors are read through CurrentValue on each Load, so changed settings apply
    /// to the next file loaded.
    /// </summary>
    private readonly IOptionsMonitor<DocumentLoadOption> _loaderOptionProvider;
    private readonly IOptionsMonitor<PdfLoadSetting> _pdfLoaderOptionOwner;
    private readonly IPasswordUserInteraction _passwordUserInteraction;
    private readonly IRetryUserInteraction _retryUserInteraction;
    /// <summary>
    /// One handler instance is passed to every OutlineDocumentData this loader creates.
    /// </summary>
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="loaderOptionProvider"></param>
    /// <param name="pdfLoaderOptionOwner"></param>
    /// <param name="passwordUserInteraction"></param>
    /// <param name="retryUserInteraction"></param>
    public PdfDocumentLoader(IOptionsMonitor<DocumentLoadOption> loaderOptionProvider, IOptionsMonitor<PdfLoadSetting> pdfLoaderOptionOwner, IPasswordUserInteraction passwordUserInteraction, IRetryUserInteraction retryUserInteraction)
    {
        _loaderOptionProvider = loaderOptionProvider;
        _pdfLoaderOptionOwner = pdfLoaderOptionOwner;
        _passwordUserInteraction = passwordUserInteraction;
        _retryUserInteraction = retryUserInteraction;
    }

    /// <summary>
    /// 読み込み可能かどうかを調査する
    /// </summary>
    /// <param name="path"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
    {
        // An empty compatibility set, not null, tells the caller this loader cannot read the path;
        // the existence check runs before the extension check.
        if (!File.Exists(path)) return ValueTask.FromResult(new DocumentDataCompatibilities());
        if (path.AsFilePath().ExtensionEquals(".pdf") == false) return ValueTask.FromResult(new DocumentDataCompatibilities());
        // A single entry means this loader can open the file as is.
        return ValueTask.FromResult(new DocumentDataCompatibilities(new DocumentDataCompatibility(new DocumentOrigin(path))));
    }

    /// <summary>
    /// 読み込みを行う
    /// </summary>
    /// <param name="documentOrigin"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        // TryPassword returns true with a null password for unencrypted files, so both encrypted
        // and plain files take this same read path.
        if (TryPassword(documentOrigin.FilePath, out var password))
        {
            // The with expression builds a copy that takes its temp directory from the general
            // load options, leaving the monitored PDF settings unchanged.
            var option = _pdfLoaderOptionOwner.CurrentValue with { TempDirectory = _loaderOptionProvider.CurrentValue.TempDirectory.Path };
            var result = PdfReader.Read(documentOrigin.FilePath, password, option);
            // Missing metadata becomes an empty array, so the document never receives a null
            // metadata list.
            return ValueTask.FromResult((IDocumentData?)new OutlineDocumentData(documentOrigin, ToChapter(result), result.Metadata?.ToArray() ?? [], [], _chapterHandler));
        }

        // Null means the user gave up entering a password; no document is created.
        return ValueTask.FromResult((IDocumentData?)null);
    }

    /// <summary>
    /// ブックマーク情報を変換する
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    private TextChapterSource[] ToChapter(PdfDocumentData result)
    {
        // Bookmarks take priority; only a PDF with no bookmarks at all falls back to one chapter
        // per page.
        return result.BookMarks.Any() ? ToChapter(result.BookMarks) : ToChapter(result.Pages);
    }

    /// <summary>
    /// ブックマーク情報を変換する
    /// </summary>
    /// <param name="outlines"></param>
    /// <returns></returns>
    private TextChapterSource[] ToChapter(IEnumerable<PdfBookMark> outlines)
    {
        TextChapterSource Convert(PdfBookMark outline)
        {
            // Each bookmark keeps its own nesting level and title.
            return new TextChapterSource(outline.Text, outline.Level, outline.Title);
        }

        return outlines.Select(Convert).ToArray();
    }

    /// <summary>
    /// ページ情報を変換する
    /// </summary>
    /// <param name="pages"></param>
    /// <returns></returns>
    private TextChapterSource[] ToChapter(IEnumerable<PdfPage> pages)
    {
        TextChapterSource Convert(PdfPage page, int i)
        {
            // Pages have a null level and a numbered title, for example page 3 becomes "ページ3".
            return new TextChapterSource(page.Text, null, $"ページ{page.PageNumber}");
        }

        return pages.Select(Convert).ToArray();
    }

    /// <summary>
    /// 必要ならば パスワードを取得する
    /// </summary>
    /// <param name="file"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    private bool TryPassword(string file, out string? password)
    {
        // Unencrypted files succeed at once without prompting.
        if (PdfReader.IsEncrypted(file) == false)
        {
            password = null;
            return true;
        }

        while (true)
        {
            var userInput = _passwordUserInteraction.GetPassword("パスワード入力", $"ファイル {file} を開くにはパスワードが必要です。");

            // A null input means no password was given; the retry prompt decides whether to ask
            // again or fail.
            if (userInput is null)
            {
                if (_retryUserInteraction.Retry("パスワードが入力されませんでした。やり直しますか？"))
                {
                    continue;
                }

                password = null;
                return false;
            }

            // The password is checked here, so a returned password is one the reader has already
            // accepted.
            if (PdfReader.IsPasswordValid(file, userInput))
            {
                password = userInput;
                return true;
            }

            if (_retryUserInteraction.Retry("パスワードが間違っています。やり直しますか？"))
            {
                continue;
            }

            // Declining the retry after a wrong password leaves the loop and reports failure
            // below.
            break;
        }

        password = null;
        return false;
    }
}
