/*
 * Builds a DAISY 2.02 talking book from one document and writes it into SaveFolder. ExportAsync
 * picks an export routine by the runtime kind of DocumentData. Every routine first builds the
 * cover, then registers in-memory audio, XHTML and SMIL models through AddAudio, AddXhtml and
 * AddSmil. It fills them by reading text through the ReadingBuilder, so each visible text span is
 * paired with its speech in one SMIL entry, and it records the NCC navigation entries. Generate
 * then writes every registered model in a fixed order, followed by ncc.html and master.smil.
 * Progress and failures are pushed to Errors and the log, and since all models accumulate in
 * instance lists, one instance serves one export.
 */
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.SMIL;
using Cydevex.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Functional;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.Text.TextFinders;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Exports.Daisy.Dialog;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Audio;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Smil;
using Cydevex.JukeDoX4.Exports.Daisy.Generator.Text;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using ZLogger;

namespace Cydevex.JukeDoX4.Exports.Daisy.Generator;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed class Daisy2Generator : IDisposable
{
    /// <summary>
    /// Owns the lock process and the Errors subject, so disposing the generator ends the lock and
    /// completes the message stream.
    /// </summary>
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];

    private readonly ILockProcessService _lockProcessService;
    private readonly ReadingBuilder _readingBuilder;
    private readonly DaisyExportSettingOwner _settingManager;

    public Daisy2Generator(
        ILockProcessService lockProcessService,
        ReadingBuilder readingBuilder,
        DaisyExportSettingOwner settingManager,
        FileListItem fileListItem,
        IDocumentData documentData)
    {
        FileListItem = fileListItem;
        DocumentData = documentData;

        _lockProcessService = lockProcessService;
        _readingBuilder = readingBuilder;
        _settingManager = settingManager;

        // The lock is started as soon as the generator is built, not when exporting begins; its
        // token source is the one every export step checks for cancellation.
        LockProcess = _lockProcessService.Start().AddTo(_d);
        Errors = new Subject<string>().AddTo(_d);
    }

    private FileListItem FileListItem { get; }
    private IDocumentData DocumentData { get; }
    public ILockProcess LockProcess { get; }

    /// <summary>
    /// The required init properties must all be set in the object initializer. SaveFolder is used
    /// both as a directory path and with Path.Combine, and Language is applied to every reading
    /// state, every XHTML model and the NCC.
    /// </summary>
    public required string SaveFolder { get; init; }
    public required string DocumentTitle { get; init; }
    public required string Creator { get; init; }
    public required string Identifier { get; init; }
    public required string Generator { get; init; }
    public required LanguageTag Language { get; init; }

    /// <summary>
    /// Carries progress messages as well as failures: AppendError pushes both kinds here, and the
    /// export result reports only the final outcome.
    /// </summary>
    public Subject<string> Errors { get; }

    /// <summary>
    /// Maps each relative output path to its model across all three kinds, so a name may be
    /// registered only once. For example, registering "cover.mp3" a second time throws, while
    /// "content.mp3" and "content.html" can coexist.
    /// </summary>
    private readonly Dictionary<string, object> _resources = [];
    private readonly Daisy2NccModel _nccModel = new();
    /// <summary>
    /// These three lists keep creation order, which later fixes the order files are written in and
    /// the numbering in master.smil. The cover is always registered first.
    /// </summary>
    private readonly List<Daisy2AudioModel> _audio = [];
    private readonly List<Daisy2XHtmlModel> _xhtml = [];
    private readonly List<Daisy2SmilModel> _smil = [];

    private static readonly Uri BaseUri = new("http://localhost");

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("Daisy2Generator");

    [IgnoreDataMember]
    private readonly ILogger<Daisy2Generator> _logger = LogManager.CreateLogger<Daisy2Generator>();

    private void AppendError(string error)
    {
        // The message is pushed to subscribers before it is logged, at information level whatever
        // its content.
        Errors.OnNext(error);
        _logger.OnInformation()?.ZLogInformation($"{error}");
    }

    private static Uri ToUri(string path)
    {
        return new Uri(BaseUri, path);
    }

    /// <summary>
    /// Returns a result rather than throwing. The flags are success, cancelled and failed in that
    /// order, with a message only when the run did not succeed. A second call on the same instance
    /// fails, because the cover's "cover.mp3" is already registered and AddAudio throws.
    /// </summary>
    public async Task<Daisy2ExportResult> ExportAsync()
    {
        try
        {
            // Yielding first hands the task back to the caller before any reading or file work
            // runs.
            await Task.Yield();

            // The cases are tested top to bottom and the first matching type wins. A document of
            // any other kind ends up in the general catch as a failed result.
            switch (DocumentData)
            {
                case OutlineDocumentData data:
                    await ExportOutlineText(data, LockProcess.CancellationTokenSource.Token);
                    break;
                case PlainTextDocumentData data:
                    await ExportPlainText(data, LockProcess.CancellationTokenSource.Token);
                    break;
                case MultiTableDocumentData data:
                    await ExportTable(data, LockProcess.CancellationTokenSource.Token);
                    break;
                case SingleTableDocumentData data:
                    await ExportCsv(data, LockProcess.CancellationTokenSource.Token);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(DocumentData), "未知のドキュメント形式です。");
            }

            // Even this completion notice goes through AppendError, which is why that method
            // serves as the progress channel.
            AppendError("出力が完了しました。");

            // The parent of the save folder is remembered as the next default, and the settings are
            // saved, but only after a successful run.
            var saveFolderBase = PathHelper.AsDirectoryPath(SaveFolder).Directory();
            _settingManager.SaveFolderBase = saveFolderBase;
            _settingManager.Save();
            return new Daisy2ExportResult(true, false, false, null);
        }
        catch (OperationCanceledException e)
        {
            _logger.OnDebug()?.ZLogDebug(e, $"DAISYエクスポートキャンセル");

            AppendError("出力がキャンセルされました。");
            return new Daisy2ExportResult(false, true, false, "出力がキャンセルされました。");
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"DAISYエクスポートエラー");

            AppendError("出力中にエラーが発生しました。");
            // The second message is the exception's own text. For failures raised in Generate,
            // that is the wrapper's message, with the cause kept as its inner exception.
            AppendError(e.Message);
            return new Daisy2ExportResult(false, false, true, e.Message);
        }
    }

    /// <summary>
    /// All chapters share one content.html, while each chapter gets its own MP3 and SMIL named from
    /// its one-based position. For three chapters, that gives chapter-1 to chapter-3 after the
    /// cover files.
    /// </summary>
    private async ValueTask ExportOutlineText(OutlineDocumentData data, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"チャプター付きドキュメントデータ作成開始 {data.Name.Value}");
        await Task.Yield();

        cancellationToken.ThrowIfCancellationRequested();
        await FrontPage(cancellationToken).ConfigureAwait(false);

        var xhtml = AddXhtml("content.html");

        async Task Render(OutlineDocumentData data, TextChapter chapter, int index, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The file names come from the loop index, so they never collide in _resources.
            var audio = AddAudio($"chapter-{index + 1}.mp3");
            var smil = AddSmil($"chapter-{index + 1}.smil");

            // Holds the chapters before this one. For index 0 it is empty, and for index 2 it
            // holds chapters 0 and 1.
            var prevChapters = data.Chapters.ToReadOnlyList().ToSegment(0, index);

            var chapterName = chapter.ChapterName.Value;
            // A chapter without a level is treated as level 0.
            var chapterLevel = chapter.ChapterLevel.Value ?? 0;
            var chapterContent = chapter.ChapterContent.Value;

            var chapterPointer = xhtml.AppendChapter();

            var state = new TokenHandlerState();
            state.SetLanguage(Language);

            // Reading earlier chapters without producing audio brings a fresh state to where it
            // would stand after them, so this chapter is read as if it followed on. The replay
            // grows with the index: n chapters cost n(n-1)/2 dry runs in all.
            foreach (var textChapter in prevChapters)
            {
                await _readingBuilder.DryRun(textChapter.ChapterContent.Value, state, cancellationToken).ConfigureAwait(false);
            }

            // A separate heading is written only when the chapter name is not already part of the
            // content and is not blank.
            var hasChapterHeading = !chapter.ChapterNameIsInContent && chapterName.IsNotNullOrWhiteSpace();

            var textContentPointer = hasChapterHeading
                ? await TextHeading(chapterName, chapterLevel, chapterContent, chapterPointer, audio, state, smil, cancellationToken).ConfigureAwait(false)
                : null;

            var textContentsPointer = await TextContent(chapterName, chapterLevel, chapterContent, chapterPointer, audio, state, smil, cancellationToken).ConfigureAwait(false);

            // The NCC entry points at the heading when there is one, otherwise at the first spoken
            // paragraph. A chapter that yields neither gets no navigation entry.
            var firstNavigationPointer = textContentPointer ?? textContentsPointer.FirstOrDefault();

            if (firstNavigationPointer is not null)
            {
                // Every chapter is listed at NCC level 1, whatever its chapter level. A blank name
                // is shown as the preface label.
                var navigationTitle = chapterName.IsNullOrWhiteSpace() ? "序文" : chapterName;
                _nccModel.AddNavigation(1, navigationTitle, null, firstNavigationPointer);
            }
        }

        async Task<SmilFilePointer[]> TextContent(string chapterName, int chapterLevel, string contents, XhtmlFilePointer chapterPointer,
            AudioFilePointer audio, TokenHandlerState state, SmilFilePointer smil, CancellationToken cancellationToken2)
        {
            cancellationToken2.ThrowIfCancellationRequested();

            AppendError($"チャプターの内容を出力します。 チャプター名: {chapterName} {contents.Clip(40)}");
            // TextContents is lazy, so materialising it here is what actually appends audio, spans
            // and SMIL entries.
            var result = await TextContents(contents, chapterPointer, audio, state, smil, cancellationToken2).ToArrayAsync(cancellationToken2).ConfigureAwait(false);
            AppendError($"チャプターの内容を出力しました。 チャプター名: {chapterName} {contents.Clip(40)}");

            return result;
        }

        async Task<SmilFilePointer> TextHeading(string chapterName, int chapterLevel, string chapterContent, XhtmlFilePointer chapterPointer, AudioFilePointer audio,
            TokenHandlerState state, SmilFilePointer smil, CancellationToken cancellationToken1)
        {
            cancellationToken1.ThrowIfCancellationRequested();

            AppendError($"チャプターの見出しを出力します。 チャプター名: {chapterName}");

            // The heading is read with a clone, so speaking the name leaves the shared state
            // untouched for the chapter content that follows.
            var nameAudioData = await _readingBuilder.Run(chapterName, state.Clone(), cancellationToken1).ToArrayAsync(cancellationToken1);

            // A name that produces no speech still gets its heading and a SMIL entry, just with no
            // audio part.
            var audioElement = nameAudioData.Length != 0
                ? audio.AppendAudio(nameAudioData)
                : null;

            var chapterPointer2 = chapterPointer.AppendTextHeading(chapterLevel, chapterName);

            var smilPointer2 = smil.AppendSmil(audioElement, chapterPointer2);

            AppendError($"チャプターの見出しを出力しました。 チャプター名: {chapterName}");

            return smilPointer2;
        }

        // Chapters are rendered one at a time in document order, and Generate runs only after all
        // of them, since it writes whatever the lists hold.
        foreach (var (chapter, index) in data.Chapters.WithIndex())
        {
            cancellationToken.ThrowIfCancellationRequested();
            await Render(data, chapter, index, cancellationToken).ConfigureAwait(false);
        }

        AppendError($"チャプター付きドキュメントデータ作成 {data.Name.Value}");
        await Task.Yield();

        cancellationToken.ThrowIfCancellationRequested();
        await Generate(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The whole text becomes a single content.html, content.mp3 and content.smil after the cover,
    /// with one NCC entry pointing at the first spoken paragraph.
    /// </summary>
    private async ValueTask ExportPlainText(PlainTextDocumentData data, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"テキスト形式データ作成開始 {data.Name.Value}");
        await Task.Yield();

        cancellationToken.ThrowIfCancellationRequested();
        await FrontPage(cancellationToken).ConfigureAwait(false);

        async Task Render(PlainTextDocumentData plainTextDocumentData, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            AppendError($"テキストデータ作成開始 {data.Name.Value}");
            await Task.Yield();

            var xhtml = AddXhtml("content.html");
            var audio = AddAudio("content.mp3");
            var smil = AddSmil("content.smil");

            var chapterContent = plainTextDocumentData.AllChapter.ChapterContent.Value;

            var state = new TokenHandlerState();
            state.SetLanguage(Language);

            cancellationToken.ThrowIfCancellationRequested();

            var smilPointers = await TextContents(chapterContent, xhtml, audio, state, smil, cancellationToken)
                .ToArrayAsync(cancellationToken)
                .ConfigureAwait(false);

            // If the text has no readable paragraph at all, no content entry is added to the NCC,
            // leaving only the cover.
            var smilPointer = smilPointers.FirstOrDefault();

            if (smilPointer is not null)
            {
                _nccModel.AddNavigation(1, "コンテンツ", null, smilPointer);
            }

            AppendError($"テキストデータ作成 {data.Name.Value}");
            await Task.Yield();
        }

        cancellationToken.ThrowIfCancellationRequested();
        await Render(data, cancellationToken).ConfigureAwait(false);

        AppendError($"テキスト形式データ作成 {data.Name.Value}");
        await Task.Yield();

        cancellationToken.ThrowIfCancellationRequested();
        await Generate(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Every table is appended to the same content.html, content.mp3 and content.smil. Each caption
    /// adds its own NCC entry, so tables are reached by name.
    /// </summary>
    private async ValueTask ExportTable(MultiTableDocumentData data, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"テーブル形式データ作成開始 {data.Name.Value}");
        await Task.Yield();

        var temp = Directories.UserAppTemp.GetTempDirectory();

        cancellationToken.ThrowIfCancellationRequested();
        await FrontPage(cancellationToken).ConfigureAwait(false);

        var xhtml = AddXhtml("content.html");
        var audio = AddAudio("content.mp3");
        var smil = AddSmil("content.smil");

        foreach (var table in data.TableChapters)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await Table(table, xhtml, audio, smil, temp, cancellationToken).ConfigureAwait(false);
        }

        AppendError($"テーブル形式データ作成 {data.Name.Value}");
        await Task.Yield();

        cancellationToken.ThrowIfCancellationRequested();
        await Generate(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Handles a single table the same way as ExportTable, with one caption entry in the NCC.
    /// </summary>
    private async ValueTask ExportCsv(SingleTableDocumentData data, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"CSVテーブル形式データ作成開始 {data.Name.Value}");
        await Task.Yield();

        var temp = Directories.UserAppTemp.GetTempDirectory();

        cancellationToken.ThrowIfCancellationRequested();
        await FrontPage(cancellationToken).ConfigureAwait(false);

        var xhtml = AddXhtml("content.html");
        var audio = AddAudio("content.mp3");
        var smil = AddSmil("content.smil");

        cancellationToken.ThrowIfCancellationRequested();
        await Table(data.Chapter, xhtml, audio, smil, temp, cancellationToken).ConfigureAwait(false);

        AppendError($"CSVテーブル形式データ作成 {data.Name.Value}");
        cancellationToken.ThrowIfCancellationRequested();
        await Task.Yield();

        await Generate(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The title is read with its own fresh state and written as a level-0 heading. The NCC entry
    /// carries the "title" class, and it is the first navigation entry in every export.
    /// </summary>
    private async ValueTask FrontPage(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"表紙データ作成開始。 タイトル: {DocumentTitle}");
        await Task.Yield();

        var audio = AddAudio("cover.mp3");
        var xhtml = AddXhtml("cover.html");
        var smil = AddSmil("cover.smil");

        cancellationToken.ThrowIfCancellationRequested();

        var state = new TokenHandlerState();
        state.SetLanguage(Language);

        var voices = await _readingBuilder.Run(DocumentTitle, state, cancellationToken).ToArrayAsync(cancellationToken).ConfigureAwait(false);

        var chapterPointer = xhtml.AppendTextHeading(0, DocumentTitle, null, "title");
        // An empty reading leaves no audio element, and the SMIL entry then refers to the text
        // alone.
        var audioPointer = voices.Length != 0 ? audio.AppendAudio(voices) : null;
        var smilPointer = smil.AppendSmil(audioPointer, chapterPointer);

        _nccModel.AddNavigation(1, DocumentTitle, "title", smilPointer);

        AppendError($"表紙データ作成。 タイトル: {DocumentTitle}");
        await Task.Yield();
    }

    /// <summary>
    /// Splits text into paragraphs and yields one SMIL pointer per spoken piece. A paragraph
    /// shorter than 200 characters becomes one piece. A longer one is cut again by line, so each
    /// line gets its own span, audio and SMIL entry. For example, a 150-character block gives one
    /// entry, while a 450-character block of three lines gives three. The same state object runs
    /// through all pieces, so reading carries over between them. Nothing is appended until the
    /// sequence is enumerated.
    /// </summary>
    private async IAsyncEnumerable<SmilFilePointer> TextContents(StringSegment contents, XhtmlFilePointer chapterPointer, AudioFilePointer audio,
        TokenHandlerState state, SmilFilePointer smil, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var item in TextFinders.ContinuedNewLineFinder.Cut(contents, false, true, true))
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (item.Length < 200)
            {
                var result = await TextContent(item, chapterPointer, audio, state, smil, cancellationToken).ConfigureAwait(false);

                // Pieces with nothing to speak are dropped rather than yielded, so callers may get
                // fewer pointers than paragraphs.
                if (result is null)
                {
                    continue;
                }

                yield return result;
            }
            else
            {
                foreach (var line in TextFinders.NewLineFinder.Cut(item, false, true, true))
                {
                    var result = await TextContent(line, chapterPointer, audio, state, smil, cancellationToken).ConfigureAwait(false);

                    if (result is null)
                    {
                        continue;
                    }

                    yield return result;
                }
            }
        }
    }

    /// <summary>
    /// Reads one piece with the caller's state, without cloning it, so the state advances for the
    /// next piece. It returns null without appending anything when the piece has no visible text.
    /// </summary>
    private async Task<SmilFilePointer?> TextContent(StringSegment content, XhtmlFilePointer containerPointer, AudioFilePointer audio, TokenHandlerState state, SmilFilePointer smil,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var nameAudioData = await _readingBuilder.Run(content, state, cancellationToken).ToArrayAsync(cancellationToken).ConfigureAwait(false);

        // Only the text of non-tag tokens counts as visible content; tag tokens take no part in
        // this test.
        var joinedValue = nameAudioData.SelectMany(x => x.Tokens).Where(x => x.InnerToken is not ITagToken).Select(x => x.StringSegment.Value).JoinString();

        // Text made only of newlines, carriage returns and spaces counts as empty. For example,
        // "\r\n  " returns null, while a tab alone passes this test.
        if (joinedValue.IsNullOrEmpty() || !joinedValue.Any(x => x is not ('\n' or '\r' or ' ')))
        {
            return null;
        }

        // The audio is appended before the span, and the two are then tied together by the SMIL
        // entry at the end.
        var audioElement = audio.AppendAudio(nameAudioData);

        // The span starts empty and is filled token by token, so its text matches what was read,
        // skipping tag tokens.
        var xhtmlParagraphPointer = containerPointer.AppendSpan("");

        foreach (var audioData in nameAudioData)
        {
            foreach (var token in audioData.Tokens)
            {
                if (token.IsTag)
                {
                    continue;
                }

                xhtmlParagraphPointer.Model.AddText(xhtmlParagraphPointer.Element, token.StringSegment.Value);
            }
        }

        return smil.AppendSmil(audioElement, xhtmlParagraphPointer);
    }

    /// <summary>
    /// Builds the caption, then the header row, then one row per data row, in that order, since
    /// each step appends to the same table element and SMIL file.
    /// </summary>
    private async Task Table(TableChapter table, XhtmlFilePointer xhtml, AudioFilePointer audio, SmilFilePointer smil, DirectoryPath temp, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"テーブルデータ作成開始。");

        var tablePointer = xhtml.AppendTable();

        async Task RenderCaption(XhtmlFilePointer tablePointer)
        {
            cancellationToken.ThrowIfCancellationRequested();

            AppendError($"テーブルキャプション作成開始。{table.Name.Value}");
            var captionPointer = tablePointer.AppendTableCaption(table.Name.Value);
            var state = new TokenHandlerState();
            state.SetLanguage(Language);
            // The caption is read with a fresh state, independent of cells and earlier tables.
            var audioData = await _readingBuilder.Run(table.Name.Value, state, cancellationToken).ToArrayAsync(cancellationToken).ConfigureAwait(false);
            var audioElement = audioData.Length != 0 ? audio.AppendAudio(audioData) : null;
            var smilPointer = smil.AppendSmil(audioElement, captionPointer);
            // Each table caption becomes a level-1 NCC entry named after the table.
            _nccModel.AddNavigation(1, table.Name.Value, null, smilPointer);
        }

        async Task RenderHeader(XhtmlFilePointer tablePointer)
        {
            cancellationToken.ThrowIfCancellationRequested();

            AppendError($"テーブルヘッダー作成開始。");
            var rowPointer = tablePointer.AppendTableRow();
            foreach (var ownedColumn in table.Table.Columns)
            {
                AppendError($"テーブルヘッダーセル作成開始。 {ownedColumn.Name}");
                // Each header cell is read with a fresh state. A name that yields no speech still
                // gets a SMIL entry without audio.
                var state = new TokenHandlerState();
                state.SetLanguage(Language);
                var audioData = await _readingBuilder.Run(ownedColumn.Name, state, cancellationToken).ToArrayAsync(cancellationToken).ConfigureAwait(false);
                var audioElement = audioData.Length != 0 ? audio.AppendAudio(audioData) : null;
                var xhtmlPointer = rowPointer.AppendTableCell(ownedColumn.Name);
                smil.AppendSmil(audioElement, xhtmlPointer);
            }
        }

        async Task RenderRow(XhtmlFilePointer tablePointer, ObservableRow row)
        {
            cancellationToken.ThrowIfCancellationRequested();

            AppendError($"テーブル行作成開始。");
            var rowPointer = tablePointer.AppendTableRow();
            foreach (var cell in row.Values)
            {
                var text = cell.TextValue;
                AppendError($"テーブルセル作成開始。 {text.Clip(40)}");
                // The cell element is created empty and filled by TextContents, so a cell with no
                // readable text stays empty and has no SMIL entry.
                var xhtmlPointer = rowPointer.AppendTableCell(string.Empty);
                var state = new TokenHandlerState();
                state.SetLanguage(Language);
                // The pointers are not used here; ToArrayAsync is only needed to drive the lazy
                // sequence that appends the cell's content.
                await TextContents(text, xhtmlPointer, audio, state, smil, cancellationToken).ToArrayAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        cancellationToken.ThrowIfCancellationRequested();
        await RenderCaption(tablePointer).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();
        await RenderHeader(tablePointer).ConfigureAwait(false);

        foreach (var row in table.Table.Rows)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await RenderRow(tablePointer, row).ConfigureAwait(false);
        }

        AppendError($"テーブルデータ作成。");
    }

    /// <summary>
    /// AddAudio, AddXhtml and AddSmil share one rule: the path is checked against _resources, and a
    /// path already used by any of the three kinds throws ArgumentException. The model is recorded
    /// both in _resources and in its own ordered list, and the returned pointer wraps the model
    /// with its relative path.
    /// </summary>
    private AudioFilePointer AddAudio(string relativePath)
    {
        if (_resources.ContainsKey(relativePath))
        {
            throw new ArgumentException();
        }

        var model = new Daisy2AudioModel(ToUri(relativePath));
        _resources.Add(relativePath, model);
        _audio.Add(model);
        return new AudioFilePointer(model, relativePath);
    }

    private XhtmlFilePointer AddXhtml(string relativePath)
    {
        if (_resources.ContainsKey(relativePath))
        {
            throw new ArgumentException();
        }

        // XHTML models also take the document language.
        var model = new Daisy2XHtmlModel(ToUri(relativePath), Language);
        _resources.Add(relativePath, model);
        _xhtml.Add(model);
        return new XhtmlFilePointer(model, relativePath);
    }

    private SmilFilePointer AddSmil(string relativePath)
    {
        if (_resources.ContainsKey(relativePath))
        {
            throw new ArgumentException();
        }

        var model = new Daisy2SmilModel(ToUri(relativePath));
        _resources.Add(relativePath, model);
        _smil.Add(model);
        return new SmilFilePointer(model, relativePath);
    }

    /// <summary>
    /// Writes in a fixed order: audio, then the stylesheet, XHTML, SMIL, NCC and master SMIL. NCC
    /// and master SMIL sum NccTimeInThisSmil, which is read only after each SMIL file's Generate,
    /// so they must come last. Any step's failure is rethrown as a plain Exception with a
    /// step-specific message and the original as its inner exception, which stops the remaining
    /// steps.
    /// </summary>
    private async ValueTask Generate(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        AppendError($"ファイル出力開始。 {SaveFolder.AsDirectoryPath()}");

        foreach (var audio in _audio)
        {
            try
            {
                AppendError($"音声ファイル出力開始。 {audio.Uri.LocalPath}");
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Yield();
                await audio.Generate(SaveFolder.AsDirectoryPath(), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"音声出力", audio);
                throw new Exception("音声の出力に失敗しました。", e);
            }
        }

        try
        {
            AppendError("CSSファイル出力開始。 content.css");
            cancellationToken.ThrowIfCancellationRequested();
            await Task.Yield();
            // The stylesheet is written from the embedded _default resource as content.css, and
            // each XHTML file is then given its URI to link to.
            await File.WriteAllTextAsync(Path.Combine(SaveFolder.AsDirectoryPath(), "content.css"),
                Cydevex.JukeDoX4.Exports.Daisy.Properties.Resources._default, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"CSS出力");
            throw new Exception("CSSの出力に失敗しました。", e);
        }

        foreach (var xhtml in _xhtml)
        {
            try
            {
                AppendError($"HTMLファイル出力開始。 {xhtml.Uri.LocalPath}");
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Yield();
                await xhtml.Generate(SaveFolder.AsDirectoryPath(), ToUri("content.css"), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"HTML出力", xhtml);
                throw new Exception("HTMLの出力に失敗しました。", e);
            }
        }

        // Each SMIL file receives the total time of all earlier SMIL files. For example, if
        // cover.smil lasts 5 s and chapter-1.smil 60 s, then chapter-1.smil starts at 0:00:05 and
        // chapter-2.smil at 0:01:05.
        var elapsed = TimeSpan.Zero;
        foreach (var smil in _smil)
        {
            try
            {
                AppendError($"SMILファイル出力開始。 {smil.Uri.LocalPath}");
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Yield();
                smil.NccTotalElapsedTime = elapsed;
                await smil.Generate(SaveFolder.AsDirectoryPath(), DocumentTitle, Identifier, Generator, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"SMIL出力", smil);
                throw new Exception("SMILの出力に失敗しました。", e);
            }

            // The running total is advanced only after that file's Generate has completed, because
            // NccTimeInThisSmil is read from it afterwards.
            elapsed += smil.NccTimeInThisSmil;
        }

        try
        {
            AppendError($"NCCファイル出力開始。 ncc.html");
            cancellationToken.ThrowIfCancellationRequested();
            await Task.Yield();
            await GenerateNcc(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"NCC出力");
            throw new Exception("NCCの出力に失敗しました。", e);
        }

        try
        {
            AppendError($"MasterSmilファイル出力開始。 master.smil");
            cancellationToken.ThrowIfCancellationRequested();
            await Task.Yield();
            await GenerateMasterSmil(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"MasterSmil出力");
            throw new Exception("MasterSmilの出力に失敗しました。", e);
        }

        AppendError($"ファイル出力完了。 {SaveFolder.AsDirectoryPath()}");
    }

    private async ValueTask GenerateNcc(CancellationToken cancellationToken)
    {
        var nccDocument = new NccDocument(ToUri("ncc.html"), Language);
        // The total duration is the sum of NccTimeInThisSmil over all SMIL files, the same sum
        // GenerateMasterSmil computes.
        var totalElapsedTime = _smil.Aggregate(TimeSpan.Zero, (t, model) => t + model.NccTimeInThisSmil);
        {
            nccDocument.Metadata.Add(new NccTitle { Title = DocumentTitle });
            nccDocument.Metadata.Add(new NccMeta { HttpEquiv = "Content-type", Content = "text/html", Charset = "utf-8" });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbCreator.GetName(), Content = Creator });
            // The date is today's local date at the moment of writing, in ISO form such as
            // yyyy-MM-dd.
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbDate.GetName(), Content = DateTime.Today.ToString("yyyy-MM-dd") });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbFormat.GetName(), Content = $"Daisy 2.02" });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbIdentifier.GetName(), Content = Identifier });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbLanguage.GetName(), Content = Language.Language.Code });
            // The publisher is given the same value as the creator.
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbPublisher.GetName(), Content = Creator });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.DtbTitle.GetName(), Content = DocumentTitle });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.Charset.GetName(), Content = "utf-8" });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.Generator.GetName(), Content = Generator });
            // All page counts are written as "0".
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.PageFront.GetName(), Content = "0" });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.PageNormal.GetName(), Content = "0" });
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.PageSpecial.GetName(), Content = "0" });
            // The TOC item count equals the navigation entries collected during rendering, the
            // cover included.
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.TocItems.GetName(), Content = _nccModel.Navigations.Count.ToString() });
            // The hours count whole days too, so 25:10:00 is written as it is.
            nccDocument.Metadata.Add(new NccMeta { Name = Daisy2NccMetadata.TotalTime.GetName(), Content = Daisy2SmilModel.FormatClock(totalElapsedTime), Scheme = "hh:mm:ss" });
        }

        foreach (var (navigation, i) in _nccModel.Navigations.WithIndex())
        {
            // Ids are one-based in navigation order: nav1 is always the cover.
            var id = $"nav{i + 1}";
            // The link is written relative to ncc.html, so all files must sit in the one save
            // folder. It points at the entry's par, so headings that share one SMIL file, such as
            // the tables in content.smil, each lead to their own place.
            var src = nccDocument.BaseUri.MakeRelativeUri(navigation.Smil.Element!.Uri).ToString();
            var text = navigation.Name;
            var level = navigation.Level;
            var className = navigation.Class;
            var nccHeading = new NccHeading(nccDocument.BaseUri, id, className, src, text, level);
            nccDocument.Navigation.Add(nccHeading);
        }

        var xDocument = nccDocument.ToXhtml();
        // File.Create overwrites any existing ncc.html in the save folder.
        await using var stream = File.Create(Path.Combine(SaveFolder, "ncc.html"));
        await xDocument.SaveAsync(stream, SaveOptions.None, cancellationToken).ConfigureAwait(false);
    }

    private async ValueTask GenerateMasterSmil(CancellationToken cancellationToken)
    {
        var document = new MasterSmilDocument(ToUri("master.smil"));
        {
            document.Metadata.Add(new SmilMetadata { Name = MasterSmilMetadata.Title.GetName(), Content = DocumentTitle });
            document.Metadata.Add(new SmilMetadata { Name = MasterSmilMetadata.Uid.GetName(), Content = Identifier });
            document.Metadata.Add(new SmilMetadata { Name = MasterSmilMetadata.Format.GetName(), Content = $"Daisy 2.02" });
            document.Metadata.Add(new SmilMetadata { Name = MasterSmilMetadata.Generator.GetName(), Content = Generator });
        }

        // Refs follow _smil creation order, so smil-1 is always cover.smil, and each title is just
        // that number as text.
        foreach (var (smil, smilNumber) in _smil.WithIndex())
        {
            document.Refs.Add(new MasterSmilRef(document.BaseUri)
            {
                Id = $"smil-{smilNumber + 1}",
                Title = (smilNumber + 1).ToString(),
                Src = document.BaseUri.MakeRelativeUri(smil.Uri).ToString()
            });
        }

        var totalElapsedTime = _smil.Aggregate(TimeSpan.Zero, (t, model) => t + model.NccTimeInThisSmil);
        document.Metadata.Add(new SmilMetadata { Name = MasterSmilMetadata.TotalElapsedTime.GetName(), Content = Daisy2SmilModel.FormatClock(totalElapsedTime) });

        var xDocument = document.ToXml();
        // File.Create overwrites any existing master.smil.
        await using var stream = File.Create(Path.Combine(SaveFolder, "master.smil"));
        await xDocument.SaveAsync(stream, SaveOptions.None, cancellationToken).ConfigureAwait(false);
    }

    #region Disposable Pattern

    /// <exclude />
    [IgnoreDataMember] private bool disposedValue;

    /// <exclude />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <exclude />
    private void Dispose(bool disposing)
    {
        // The flag makes a second Dispose, or the finalizer after a Dispose, do nothing.
        if (disposedValue)
            return;

        // The lock process and the Errors subject are disposed only on an explicit Dispose, never
        // from the finalizer.
        if (disposing)
        {
            _d.Dispose();
        }

        // The collections are cleared on both paths, which drops every reference to the models and
        // navigation entries.
        DiscardHugeMember();

        disposedValue = true;
    }

    /// <summary>
    /// Clears only in-memory collections and touches no files already written. After this the
    /// instance holds no models, so it cannot be used for another export.
    /// </summary>
    private void DiscardHugeMember()
    {
        _nccModel.Navigations.Clear();
        _audio.Clear();
        _xhtml.Clear();
        _smil.Clear();
        _resources.Clear();
    }

    ~Daisy2Generator()
    {
        // The finalizer path skips _d and only clears the collections.
        Dispose(false);
    }

    #endregion
}
