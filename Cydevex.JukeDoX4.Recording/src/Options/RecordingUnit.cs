/*
 * Holds one output recording: its text items plus the document, file, chapter, text and table
 * context they came from. The joined full text and a short single-line preview are computed lazily
 * on first access. GetFileName turns a template into a file name, and the two state methods
 * prepare a TokenHandlerState before reading. InitializeState replays preceding chapter and text
 * content through DryRun, while RestoreState only resets the language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.File;
using Cydevex.JukeDoX4.Recording.Options.Folder;
using Cydevex.JukeDoX4.Recording.Options.Table;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.JukeDoX4.Recording.Options;

public sealed record RecordingUnit(
    IReadOnlyList<RecordingItem> Items,
    DocumentOrigin DocumentOrigin,
    string DocumentName,
    int Index,
    RecordingDateTime DateTime,
    RecordingItemFileProperty File,
    RecordingItemChapterProperty Chapter,
    RecordingItemTextProperty? Text,
    RecordingItemTableProperty Table,
    RecordingItemTableCellProperty? TableCell)
{
    /// <summary>
    /// Wraps a single item in a one-element list for the primary constructor.
    /// </summary>
    public RecordingUnit(RecordingItem item, DocumentOrigin documentOrigin, string documentName, int index,
        RecordingDateTime dateTime,
        RecordingItemFileProperty file,
        RecordingItemChapterProperty chapter,
        RecordingItemTextProperty? text,
        RecordingItemTableProperty table,
        RecordingItemTableCellProperty? tableCell)
        : this([item], documentOrigin, documentName, index, dateTime, file, chapter, text, table, tableCell)
    {
    }

    /// <summary>
    /// A null item text counts as empty; the join is done once and cached.
    /// </summary>
    private readonly Lazy<StringSegment> _full = new(() =>
        Items.Select(x => x.Text.Value ?? "").JoinString(""));

    /// <summary>
    /// After NormalizeNewLine, each \r\n becomes a space and the ends are trimmed, so the clipped
    /// preview stays on one line.
    /// </summary>
    private readonly Lazy<StringSegment> _sample = new(() =>
        Items.Select(x => x.Text.Value ?? "").JoinString("").NormalizeNewLine().Replace("\r\n", " ").Trim()
            .Clip(30, 30, " ... "));

    public StringSegment Full => _full.Value;
    public StringSegment Sample => _sample.Value;

    /// <summary>
    /// Variables apply in list order, each to the previous result; leftover tags are stripped, then
    /// invalid characters become '-', so a name like "a/b" becomes "a-b". The extension is appended
    /// last and so never passes through the replacement.
    /// </summary>
    public string GetFileName(string template, IReadOnlyList<RecordingFileTemplateVariable> fileTemplateVariables,
        ICodec codec)
    {
        var name = template;
        foreach (var variable in fileTemplateVariables)
        {
            name = variable.Apply(name, this);
        }

        name = RecordingFileTemplateVariable.CleanInvalidTag(name);

        name = PathHelper.ReplaceFileNameInvalidChar(name, '-');
        return name + codec.Extension;
    }

    /// <summary>
    /// Language is set first, then each context chapter and finally BeforeText are dry-run in
    /// order; results are discarded because only the changes to state matter.
    /// </summary>
    public async Task InitializeState(TokenHandlerState state, ReadingBuilder readingBuilder,
        CancellationToken cancellationToken = default)
    {
        var language = File.FileListItem.Language.Value;
        if (language is not null)
        {
            state.SetLanguage(language);
        }

        if (Chapter is { ContextChapters.Count: > 0 } chapter)
        {
            foreach (var context in chapter.ContextChapters)
            {
                _ = await readingBuilder.DryRun(context.ChapterContent.Value, state, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        if (Text is not null)
        {
            _ = await readingBuilder.DryRun(Text.BeforeText, state, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Unlike InitializeState, replays no text and completes synchronously; only the file's
    /// language is reapplied.
    /// </summary>
    public Task RestoreState(TokenHandlerState state, ReadingBuilder readingBuilder,
        CancellationToken cancellationToken = default)
    {
        var language = File.FileListItem.Language.Value;
        if (language is not null)
        {
            state.SetLanguage(language);
        }

        return Task.CompletedTask;
    }
}
