/*
 * Holds a text chapter and an optional segment of its content to play in sequence, in a form that
 * can be serialized to JSON. The live constructor derives a chapter hint and an index range from
 * the chapter and segment. The JSON constructor keeps only the hint and range, and Restore
 * rebuilds a live instance against a document.
 */
using System;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;

using Cydevex.JukeDoX4.Playback.PositionSaving;

using Cydevex.Extensions.Text;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public sealed record SequentialPlayParameter
{
    private readonly ChapterHint _chapter;
    private readonly TextChapter? _for;
    private readonly Range? _playRange;

    [property: JsonPropertyName("Chapter")]
    public ChapterHint Chapter => _chapter;
    [property: JsonIgnore] public bool Enabled => For is not null;
    [property: JsonIgnore] public TextChapter? For => _for;
    [property: JsonPropertyName("PlayRange")] public Range? PlayRange => _playRange;
    [property: JsonIgnore] public StringSegment? PlayItems { get; private set; }

    public SequentialPlayParameter(TextChapter? For, StringSegment? PlayItems)
    {
        _for = For;
        _chapter = For.ToHint();
        this.PlayItems = PlayItems;
        // Stores the segment as a range from its offset to its end index, so the position survives
        // serialization without the text.
        _playRange = PlayItems is { } range
                ? new Range(range.Offset, range.EndIndex())
                : null;
    }

    /// <summary>
    /// Deserialized instances leave For and PlayItems null, so Enabled stays false until Restore is
    /// called.
    /// </summary>
    [JsonConstructor]
    public SequentialPlayParameter(ChapterHint Chapter, Range? PlayRange)
    {
        _chapter = Chapter;
        _playRange = PlayRange;
    }

    public SequentialPlayParameter Restore(IDocumentData? document)
    {
        // Returns null when the hint does not resolve to a text chapter in the document.
        if (this.Chapter.GetChapter(document) is not TextChapter chapter)
            return null!;

        StringSegment? segment = null;
        if (PlayRange is { } range)
        {
            (int offset, int length) = range.GetOffsetAndLength(chapter.ChapterContent.Value.Length);
            segment = new StringSegment(chapter.ChapterContent.Value, offset, length);
        }
        return new(chapter, segment);
    }
}
