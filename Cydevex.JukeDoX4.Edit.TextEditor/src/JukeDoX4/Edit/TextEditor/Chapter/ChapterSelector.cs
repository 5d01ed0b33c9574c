/*
 * Keeps an editable AvalonEdit TextDocument in two-way sync with the content of the text chapter
 * chosen in the document selector, and exposes reactive views of the text, the text after the
 * caret and the selection. Selecting a document switches the selector and editor views by document
 * kind and picks a starting chapter. Selecting a chapter copies its content into the TextDocument
 * on the UI dispatcher and then subscribes to later content changes. Edits to the TextDocument
 * flow back into that chapter, and the shared TextCopyLock flag stops each direction from echoing
 * the other. Saving is gated by CanSave and writes the selected file.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.TextEditor.Behaviors;
using Cydevex.Extensions.WPF.TextEditor.Highlight;
using Cydevex.Extensions.WPF.TextEditor.Position;
using Cydevex.JukeDoX.FileList;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Chapter;

[Disposable("_d")]
public sealed partial class ChapterSelector : ITextDocumentContext
{
    public TextSelectionCommunicator Communicator { get; } = new();

    public TextDocument TextDocument { get; }

    public BusyNotifier IsSaving { get; } = new();

    public ReactivePropertySlim<Caret?> Caret { get; }

    public ReactivePropertySlim<Selection?> Selection { get; }

    /// <summary>
    /// Subscription to the current chapter's content. It is disposed and replaced on every chapter
    /// change, so only one chapter pushes text into the editor.
    /// </summary>
    private IDisposable? TextSourceSubscription { get; set; }

    /// <summary>
    /// Set while one sync direction is copying text, so the handlers for the other direction return
    /// without writing back.
    /// </summary>
    private bool TextCopyLock { get; set; }

    public ReadOnlyReactivePropertySlim<bool> CanSave { get; }

    private readonly FileListSelector _fileListSelector;

    private readonly DocumentSelector _documentSelector;

    private readonly DocumentEditor _documentEditor;

    private readonly TextEditorHighlight _textEditorHighlight;

    private readonly TextEditorPosition _textEditorPosition;

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];
    public ChapterSelector(FileListSelector fileListSelector, DocumentSelector documentSelector, DocumentEditor documentEditor, TextEditorHighlight textEditorHighlight, TextEditorPosition textEditorPosition)
    {
        _fileListSelector = fileListSelector;
        _documentSelector = documentSelector;
        _documentEditor = documentEditor;
        _textEditorHighlight = textEditorHighlight;
        _textEditorPosition = textEditorPosition;
        TextDocument = new TextDocument();

        // Follows the chapter collection of the selected document, starting from the current one.
        // SelectChapters yields null for anything but an outline document.
        TextChapters = SelectedDocument.Select(SelectChapters).ToObservableCollection(SelectChapters(SelectedDocument.Value)).AddTo(_d);

        CheckedTextChapters = TextChapters.ToDynamicFilteredObservableCollection(e => e.Selected.Value, chapter => chapter.Selected).AddTo(_d);

        // Two-way view of the selector's chapter narrowed to TextChapter. Any other chapter kind
        // reads as null here.
        SelectedTextChapter = documentSelector.SelectedChapter.ToReactivePropertySlimAsSynchronized(x => x.Value, c => c as TextChapter, tc => tc).AddTo(_d);

        // Emits the TextDocument on every TextChanged. RaiseLatestValueOnSubscribe hands new
        // subscribers the current document at once.
        ReadOnlyReactivePropertySlim<TextDocument?> textDocumentProperty = Observable.FromEventPattern(
                handler => TextDocument.TextChanged += handler,
                handler => TextDocument.TextChanged -= handler
            )
            .Select(x => x.Sender as TextDocument)
            .ToReadOnlyReactivePropertySlim(TextDocument, ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);
        Text = textDocumentProperty.Select(x => x?.Text ?? "").ToReadOnlyReactivePropertySlim(TextDocument.Text).AddTo(_d);


        Caret = new ReactivePropertySlim<Caret?>().AddTo(_d);

        // Switch drops the previous caret's PositionChanged subscription whenever a new Caret is
        // assigned. A null caret yields one pattern whose sender is null, so caretProperty becomes
        // null.
        ReadOnlyReactivePropertySlim<Caret?> caretProperty = Caret.Select(ToCaretEventPattern).Switch().Select(pattern => pattern.Sender as Caret)
            .ToReadOnlyReactivePropertySlim(mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(_d);


        // Recomputed whenever the caret moves or the text changes.
        AfterCaret = caretProperty.CombineLatest(textDocumentProperty, SelectAfterCaret).ToReadOnlyReactivePropertySlim().AddTo(_d);

        Selection = new ReactivePropertySlim<Selection?>().AddTo(_d);

        SelectedText = Selection.CombineLatest(textDocumentProperty, ToSelectionStringSegment)
            .ToReadOnlyReactivePropertySlim()
            .AddTo(_d);
        

        IObservable<bool> document = SelectedDocument.Select(x => x is not null);
        IObservable<bool> isNotSaving = IsSaving.Select(x => !x); 
        
        // Saving is possible only while a document is selected and no save is running.
        CanSave = Observables.AllTrue(isNotSaving, document).ToReadOnlyReactivePropertySlim().AddTo(_d);

        // These subscriptions come last, so every property they touch already exists when the
        // handlers first run.
        SelectedDocument.Subscribe(OnTextDocumentDataChanged).AddTo(_d);
        SelectedTextChapter.Subscribe(OnTextChapterSelectionChanged).AddTo(_d);
        textDocumentProperty.Subscribe(OnTextDocumentTextChanged).AddTo(_d);
    }
    public IReadOnlyReactiveProperty<IDocumentData?> SelectedDocument => _documentSelector.SelectedDocument;

    public IReactiveProperty<IChapterLike?> SelectedChapter => _documentSelector.SelectedChapter;

    public IObservableList<TextChapter> TextChapters { get; }

    public IReactiveProperty<TextChapter?> SelectedTextChapter { get; }

    public IReadonlyObservableList<TextChapter> CheckedTextChapters { get; }

    public IReadOnlyReactiveProperty<string?> Text { get; }

    public IReadOnlyReactiveProperty<StringSegment> AfterCaret { get; }

    public IReadOnlyReactiveProperty<StringSegment> SelectedText { get; }

    public void UpdateText(string? text)
    {
        TextDocument.Text = text;
    }

    /// <summary>
    /// Replaces the range of the last computed SelectedText. With no selection that is
    /// StringSegment.Empty (offset 0, length 0), so the text is inserted at the start of the
    /// document.
    /// </summary>
    public void UpdateSelectedText(string? text)
    {
        TextDocument.Replace(SelectedText.Value.Offset, SelectedText.Value.Length, new StringTextSource(text));
    }

    public void TrySelect(TextChapter chapter)
    {
        _documentSelector.SelectChapter(chapter);
    }

    public void SetHighlight(StringSegment position)
    {
        _textEditorHighlight.SetHighlight(position);
    }

    public void ResetHighlight()
    {
        _textEditorHighlight.ResetHighlight();
    }

    public void MoveTo(StringSegment stringSegment)
    {
        _textEditorPosition.RequestMove(stringSegment);
    }

    /// <summary>
    /// Outline documents show the chapter selector view and the text editor. Plain text shows only
    /// the editor, and null clears both. Other document kinds leave the views unchanged.
    /// </summary>
    private void OnTextDocumentDataChanged(IDocumentData? obj)
    {
        switch (obj)
        {
            case OutlineDocumentData:
                _documentEditor.SelectSelector(nameof(ChapterSelectorView));
                _documentEditor.SelectEditor("TextEditControl");
                break;

            case PlainTextDocumentData:
                _documentEditor.SelectSelector("");
                _documentEditor.SelectEditor("TextEditControl");
                break;
            case null:
                _documentEditor.SelectSelector("");
                _documentEditor.SelectEditor("");
                break;
        }

        // Prefers the whole-document chapter when it is a TextChapter, otherwise the first
        // TextChapter, otherwise null. Check marks are then cleared on the chapter list.
        SelectedChapter.Value = obj?.AllChapter as TextChapter ?? obj?.Chapters.OfType<TextChapter>().FirstOrDefault();
        UncheckAll();
    }
    public void SelectAll()
    {
        // Becomes null when there is no document or its AllChapter is not a TextChapter.
        SelectedChapter.Value = SelectedDocument.Value?.AllChapter as TextChapter;
    }

    public void SelectChapter(TextChapter chapter)
    {
        SelectedChapter.Value = chapter;
    }

    public void CheckAll()
    {
        // Sets only the check flag on each chapter; the selected chapter stays as it is.
        foreach (TextChapter data in TextChapters)
        {
            data.Selected.Value = true;
        }
    }

    public void UncheckAll()
    {
        foreach (TextChapter data in TextChapters)
        {
            data.Selected.Value = false;
        }
    }

    private IObservable<EventPattern<object>> ToCaretEventPattern(Caret? caret)
    {
        if (caret == null)
        {
            // Stands in for a missing caret with a single event whose sender is null.
            return Observable.Return(new EventPattern<object>(null!, 0));
        }

        return Observable.FromEventPattern(
            handler => caret.PositionChanged += handler,
            handler => caret.PositionChanged -= handler
        );
    }

    private StringSegment SelectAfterCaret(Caret? c, TextDocument? d)
    {
        if (c == null) return StringSegment.Empty;
        if (d == null) return StringSegment.Empty;

        // Example: with text length 10 and caret offset 4, the segment starts at 4 with length 6.
        // A caret at offset 10 gives Empty.
        if (d.TextLength > c.Offset) return new StringSegment(d.Text, c.Offset, d.Text.Length - c.Offset);

        {
            return StringSegment.Empty;
        }
    }

    private StringSegment ToSelectionStringSegment(Selection? s, TextDocument? d)
    {
        if (s == null) return StringSegment.Empty;
        if (d == null) return StringSegment.Empty;
        switch (s)
        {
            case { IsEmpty: true }:
                return StringSegment.Empty;
            case { SurroundingSegment: null }:
                return StringSegment.Empty;
        }

        // The segment starts at the surrounding segment's offset and spans the selection's length.
        return new StringSegment(d.Text, s.SurroundingSegment.Offset, s.Length);
    }

    private ObservableCollection<TextChapter>? SelectChapters(IDocumentData? data)
    {
        // Only outline documents expose a chapter list here.
        return data is OutlineDocumentData po ? po.Chapters : null;
    }

    private async void OnTextChapterSelectionChanged(TextChapter? chapter)
    {
        // The old chapter's subscription is dropped first, so its later content changes cannot
        // overwrite the new chapter's text.
        TextSourceSubscription?.Dispose();
        TextSourceSubscription = null;
        try
        {
            // With the lock held, the TextChanged raised by loading the chapter is not written
            // back into the chapter.
            TextCopyLock = true;
            if (chapter is not null)
            {
                await Observable.Start(() =>
                    {
                        // Assigning only on a difference avoids a needless TextChanged when the
                        // content is already shown.
                        if (!TextDocument.Text.Equals(chapter.ChapterContent.Value, StringComparison.InvariantCulture))
                        {
                            TextDocument.Text = chapter.ChapterContent.Value;
                        }

                        // Clearing undo history keeps undo from reaching back into the previous
                        // chapter's text. The selection is also reset, because old offsets may not
                        // fit the new text.
                        TextDocument.UndoStack.ClearAll();
                        Communicator.RequestResetSelection();

                        // Subscribes only after the initial copy, inside the dispatcher action.
                        TextSourceSubscription = chapter.ChapterContent.Subscribe(ChapterContentUpdated);
                    }
                    , UIDispatcherScheduler.Default).ToTask();
            }
            else
            {
                await Observable.Start(() =>
                    {
                        if (TextDocument.Text.IsNotNullOrEmpty())
                        {
                            TextDocument.Text = string.Empty;
                        }
                        TextDocument.UndoStack.ClearAll();
                        Communicator.RequestResetSelection();
                    }
                    , UIDispatcherScheduler.Default).ToTask();
            }
        }
        finally
        {
            TextCopyLock = false;
        }
    }

    private async void ChapterContentUpdated(string? chapterContent)
    {
        // Ignores updates while a chapter switch or an editor edit is being copied.
        if (TextCopyLock) return;
        try
        {
            TextCopyLock = true;
            // The TextDocument is only assigned on the UI dispatcher, and only when the content
            // differs.
            await Observable.Start(() =>
                {
                    if (!TextDocument.Text.Equals(chapterContent, StringComparison.InvariantCulture))
                    {
                        TextDocument.Text = chapterContent;
                    }
                }
                , UIDispatcherScheduler.Default).ToTask();
        }
        finally
        {
            TextCopyLock = false;
        }
    }

    /// <summary>
    /// Copies editor edits back into the selected chapter's content on the UI dispatcher. The lock
    /// keeps ChapterContentUpdated from pushing the same text back.
    /// </summary>
    private async void OnTextDocumentTextChanged(TextDocument? textDocument)
    {
        if (TextCopyLock) return;
        TextCopyLock = true;
        if (textDocument is null) return;
        if (SelectedTextChapter.Value is { } chapter)
        {
            await Observable.Start(() =>
                {
                    if (!textDocument.Text.Equals(chapter.ChapterContent.Value, StringComparison.InvariantCulture))
                    {
                        chapter.ChapterContent.Value = textDocument.Text;
                    }

                }
                , UIDispatcherScheduler.Default).ToTask();
        }
        TextCopyLock = false;
    }

    public void Save()
    {
        // Starts the save without waiting for it.
        SaveAsync(CancellationToken.None).FireAndForget();
    }

    public async Task SaveAsync(CancellationToken cancellationToken)
    {
        // Returns quietly when saving is disabled, or when no document or no file is selected.
        if (!CanSave.Value) return;
        if (SelectedDocument.Value is not { } data) return;
        if (_fileListSelector.Selected.Value is not { } file) return;

        // IsSaving is busy for the whole save, which makes CanSave false and blocks overlapping
        // saves.
        using (IsSaving.ProcessStart())
        {
            await file.SaveAsync(cancellationToken);
            // After the write, the current undo position counts as the unmodified state.
            TextDocument.UndoStack.MarkAsOriginalFile();
        }
    }
}
