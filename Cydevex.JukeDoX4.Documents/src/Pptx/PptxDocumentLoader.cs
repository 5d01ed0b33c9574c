/*
 * Turns PowerPoint files into outline document data whose chapters are slide notes and slide shape
 * text. GetCompatibilityAsync offers a file only when it exists and PptxApi supports it. Load
 * first resolves a password through TryPassword, which may prompt the user repeatedly. It then
 * opens the package through a plain or decrypting stream, and Create maps each slide to chapters
 * according to the current PptxDocumentLoadSetting.
 */
using System.IO;
using System.Reactive.Disposables;

using Microsoft.Extensions.Options;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Documents.OpenXml.Encryption;
using Cydevex.Documents.Pptx;
using Cydevex.Documents.Pptx.Extensions;

using Cydevex.Documents.Pptx.Types;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;

namespace Cydevex.JukeDoX4.Documents.Pptx;

public sealed class PptxDocumentLoader : IDocumentDataLoader
{
    private readonly IOptionsMonitor<DocumentLoadOption> _loaderOptionProvider;
    private readonly IOptionsMonitor<PptxDocumentLoadSetting> _optionOwner;
    private readonly IPasswordUserInteraction _passwordUserInteraction;
    private readonly IRetryUserInteraction _retryUserInteraction;
    private readonly CompositeDisposable _d = [];
    /// <summary>
    /// One handler instance is passed to every document this loader produces.
    /// </summary>
    private readonly OutlineDocumentChapterHandler _chapterHandler = new();

    public PptxDocumentLoader(IOptionsMonitor<DocumentLoadOption> loaderOptionProvider, IOptionsMonitor<PptxDocumentLoadSetting> optionOwner, IPasswordUserInteraction passwordUserInteraction, IRetryUserInteraction retryUserInteraction)
    {
        _loaderOptionProvider = loaderOptionProvider;
        _optionOwner = optionOwner;
        _passwordUserInteraction = passwordUserInteraction;
        _retryUserInteraction = retryUserInteraction;
    }

    /// <summary>
    /// A missing or unsupported file yields an empty compatibility set, otherwise exactly one entry
    /// for the given path.
    /// </summary>
    public ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken)
    {
        if (!File.Exists(path))
        {
            return ValueTask.FromResult(new DocumentDataCompatibilities());
        }
        if (PptxApi.IsSupported(path))
        {
            var compat = new DocumentDataCompatibility(new(path, null), 6 * 1024 * 1024, false);
            return ValueTask.FromResult(new DocumentDataCompatibilities(compat));
        }
        return ValueTask.FromResult(new DocumentDataCompatibilities());
    }

    public ValueTask<IDocumentData?> Load(DocumentOrigin documentOrigin, CancellationToken cancellationToken)
    {
        // The cast requires the origin to hold a FilePath and a readable path; otherwise this
        // throws before any prompt appears.
        var path = (FilePath)documentOrigin.FilePath!;
        // A declined password prompt makes Load return null instead of throwing.
        if (TryPassword(path.GetReadPathOrThrow(), out var password))
        {
            using var f = OpenRead(path.GetReadPathOrThrow(), password);
            // The package is opened read-only and both it and the stream are disposed at the end
            // of this block. The ToArray calls therefore must run here, because Create is lazy and
            // would otherwise read slides after disposal.
            using var sdoc = DocumentFormat.OpenXml.Packaging.PresentationDocument.Open(f, false);
            var metadata = PptxApi.GetMetaData(sdoc).ToArray();
            var slideInfo = sdoc.GetSlideInfo();
            var chapters = Create(slideInfo).ToArray();
            var documentData = new OutlineDocumentData(documentOrigin, chapters, metadata, [], _chapterHandler);
            return ValueTask.FromResult<IDocumentData?>(documentData);
        }
        else
        {
            return ValueTask.FromResult<IDocumentData?>(null);
        }
    }

    /// <summary>
    /// Settings are read once, on the first enumeration step. For example, with notes kept and
    /// shape text enabled, three slides yield six chapters ordered note 1, shapes 1, note 2, shapes
    /// 2, and so on. With notes ignored and shapes disabled, nothing is yielded.
    /// </summary>
    private IEnumerable<TextChapterSource> Create(IEnumerable<SlideInfo> slideInfos)
    {
        var pptxOption = _optionOwner.CurrentValue;

        var index = 0;
        foreach (var slideInfo in slideInfos)
        {
            if (!pptxOption.IgnoreNoteText)
            {
                yield return new(slideInfo.SlideNote.Note, null, $"スライド{index + 1}ノート", false, false, false);
            }
            if (pptxOption.EnableShapeText)
            {
                // Text from all shapes on the slide is flattened and joined with CRLF. A slide
                // without shape text still yields a chapter with empty text.
                yield return new(slideInfo.Shapes.SelectMany(x => x.Texts).JoinString("\r\n"), null, $"スライド{index + 1}図形", false, false, false);
            }
            // The counter tracks slides rather than chapters, so labels stay numbered per slide
            // even when one chapter kind is skipped.
            index++;
        }
    }

    /// <summary>
    /// A null password means the file is not encrypted.
    /// </summary>
    private Stream OpenRead(string file, string? password)
    {
        if (password == null)
        {
            return File.OpenRead(file);
        }
        else
        {
            return new ReadOnlyEncryptedOpenXmlStream(file, password);
        }
    }

    /// <summary>
    /// An unencrypted file returns true with a null password. Otherwise the loop ends only on a
    /// verified password or when the user declines to retry.
    /// </summary>
    private bool TryPassword(string file, out string? password)
    {
        if (!PptxApi.IsEncrypted(file))
        {
            password = default!;
            return true;
        }
        while (true)
        {
            var pwd = _passwordUserInteraction.GetPassword("パスワード入力", $"ファイル {file} を開くにはパスワードが必要です。");
            // A null result means no password was entered.
            if (pwd == null)
            {
                if (_retryUserInteraction.Retry("パスワードが入力されませんでした。やり直しますか？"))
                {
                    continue;
                }
                else
                {
                    password = default!;
                    return false;
                }
            }
            if (!PptxApi.VerifyPassword(file, pwd))
            {
                if (_retryUserInteraction.Retry("パスワードが間違っています。やり直しますか？"))
                {
                    continue;
                }
                else
                {
                    password = default!;
                    return false;
                }
            }
            else
            {
                password = pwd;
                return true;
            }
        }
    }
}
