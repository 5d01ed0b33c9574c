/*
 * Three recording sources turn text documents into recording units: one for the chapters checked
 * in an outline document, one for a text range inside a single outline chapter, and one for plain
 * text. Each stamps a RecordingDateTime once, when it is constructed, and on Split builds a file
 * property from its list item and document data. It then hands off to TextRecordingSource, using
 * SplitChapters for checked chapters and SplitText for the other two.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Recording.Options;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;

namespace Cydevex.JukeDoX4.Recording.Sources;

public sealed class OutlineTextRecordingSource : IRecordingSource {

    #region ctor

    /// <summary>
    /// The checked chapters are copied into a read-only list, and the timestamp is fixed here, so
    /// repeated Split calls reuse the same DateTime.
    /// </summary>
    public OutlineTextRecordingSource(FileListItem fileListItem, OutlineDocumentData documentData, IReadOnlyList<TextChapter> checkedChapter) {
        FileListItem = fileListItem;
        DocumentData = documentData;
        CheckedChapter = checkedChapter.ToReadOnlyList();

        DateTime = new RecordingDateTime();
    }

    #endregion // ctor

    public OutlineDocumentData DocumentData { get; }
    public IReadOnlyList<TextChapter> CheckedChapter { get; }

    public RecordingDateTime DateTime { get; }
    public FileListItem FileListItem { get; }

    public DocumentOrigin DocumentOrigin => DocumentData.DocumentOrigin;
    /// <summary>
    /// The null-conditional Count gives a lifted comparison, so a null list yields false, and so
    /// does a single checked chapter; only two or more count as chapter mode.
    /// </summary>
    public bool IsChapter => CheckedChapter?.Count >= 2;
    /// <summary>
    /// No constructor assigns this get-only property, so it stays false.
    /// </summary>
    public bool IsTable { get; }
    public IEnumerable<RecordingUnit> Split(RecordingSplitParameter parameter) {
        var fileProperty = new RecordingItemFileProperty(FileListItem, DocumentData);

        return TextRecordingSource.SplitChapters(CheckedChapter, DocumentData, fileProperty, parameter, DateTime);
    }
}

public sealed class OutlineTextRangeRecordingSource : IRecordingSource {

    #region ctor

    public OutlineTextRangeRecordingSource(
        FileListItem fileListItem,
        OutlineDocumentData documentData, TextChapter chapter, StringSegment text) {

        Chapter = chapter;
        Text = text;
        FileListItem = fileListItem;
        DocumentData = documentData;

        DateTime = new RecordingDateTime();
    }
    #endregion // ctor

    public OutlineDocumentData DocumentData { get; }
    /// <summary>
    /// Chapter and Text can change after construction, and Split reads whatever values they hold
    /// when it runs.
    /// </summary>
    public TextChapter Chapter { get; set; }
    public StringSegment Text { get; set; }

    public RecordingDateTime DateTime { get; }
    public FileListItem FileListItem { get; }

    public DocumentOrigin DocumentOrigin => DocumentData.DocumentOrigin;
    public bool IsChapter => false;
    public bool IsTable { get; }

    public IEnumerable<RecordingUnit> Split(RecordingSplitParameter parameter) {
        var fileProperty = new RecordingItemFileProperty(FileListItem, DocumentData);

        // IndexOf returns -1 when the chapter is not in the document's list.
        var chapterIndex = DocumentData.Chapters.IndexOf(Chapter);

        // Collects the chapters before this one by equality; with chapters A, B, C and Chapter B,
        // the index is 1 and the list is [A], and an unknown chapter gives an empty list.
        var prevChapter =
            chapterIndex < 0
            ? [ ]
            : DocumentData.Chapters.TakeWhile(x => !x.Equals(Chapter)).ToReadOnlyList();

        var chapterProperty = new RecordingItemChapterProperty(
            Chapter, chapterIndex, prevChapter);

        return TextRecordingSource.SplitText(Text, DocumentData, fileProperty, chapterProperty, parameter, DateTime);
    }
}

public sealed class PlainTextRecordingSource : IRecordingSource {

    #region ctor

    public PlainTextRecordingSource(FileListItem fileListItem, PlainTextDocumentData documentData) {
        FileListItem = fileListItem;
        DocumentData = documentData;
        // This constructor uses the whole document content as the text to split.
        Text = DocumentData.Content.Value;

        DateTime = new RecordingDateTime();
    }

    public PlainTextRecordingSource(FileListItem fileListItem, PlainTextDocumentData documentData, StringSegment text) {
        FileListItem = fileListItem;
        DocumentData = documentData;
        Text = text;

        DateTime = new RecordingDateTime();
    }
    #endregion // ctor

    public PlainTextDocumentData DocumentData { get; }

    public StringSegment Text { get; }
    public RecordingDateTime DateTime { get; }
    public FileListItem FileListItem { get; }

    public DocumentOrigin DocumentOrigin => DocumentData.DocumentOrigin;
    public bool IsChapter => false;
    public bool IsTable { get; }

    public IEnumerable<RecordingUnit> Split(RecordingSplitParameter parameter) {
        var fileProperty = new RecordingItemFileProperty(FileListItem, DocumentData);
        // Plain text is treated as the single chapter AllChapter at index 0, with no preceding
        // chapters.
        var chapterProperty = new RecordingItemChapterProperty(DocumentData.AllChapter, 0, []);

        return TextRecordingSource.SplitText(Text, DocumentData, fileProperty, chapterProperty, parameter, DateTime);
    }
}

internal sealed class SplitGroup {
    /// <summary>
    /// Holds a mutable integer that starts at 0.
    /// </summary>
    public int Value { get; set; } = default;
}
