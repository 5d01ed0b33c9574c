/*
 * Holds what is needed to start playing a table chapter: the chapter and the list of 2D positions
 * to play. The chapter-based constructor keeps the live chapter in For and stores a serializable
 * hint of it in Chapter. The JSON constructor sets only the hint and the items, so For stays null
 * and Enabled is false. Restore turns such an instance back into an enabled one by looking the
 * hint up in a document.
 */
using System.Text.Json.Serialization;

using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX4.Playback.PositionSaving;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table;

/// <summary>
/// テーブル章の再生を開始するための各種パラメータです。
/// </summary>
/// <param name="For">再生を依頼された章</param>
/// <param name="PlayItems">再生する位置のリスト</param>
public sealed record TablePlayParameter
{
    /// <summary>
    /// 章から生成します。
    /// </summary>
    /// <param name="For"></param>
    public TablePlayParameter(TableChapter For, IReadOnlyList<Position2D> PlayItems)
    {
        this.For = For;
        Chapter = For.ToHint();
        this.PlayItems = PlayItems;
    }

    /// <summary>
    /// JSON Deserialization から生成可能
    /// </summary>
    /// <param name="Chapter"></param>
    /// <param name="PlayItems"></param>
    [JsonConstructor]
    public TablePlayParameter(ChapterHint Chapter, IReadOnlyList<Position2D> PlayItems)
    {
        // For is not assigned here, so it keeps its null! initializer and Enabled reports false
        // until Restore succeeds.
        this.Chapter = Chapter;
        this.PlayItems = PlayItems;
    }

    [JsonIgnore]
    public bool Enabled => For is not null;

    /// <summary>
    /// このパラメータで再生を行う章
    /// </summary>
    [JsonIgnore]
    public TableChapter For { get; } = null!;

    [JsonPropertyName("Chapter")]
    public ChapterHint Chapter { get; } = null!;

    [JsonPropertyName("PlayItems")]
    public IReadOnlyList<Position2D> PlayItems { get; }

    public TablePlayParameter? Restore(IDocumentData document)
    {
        // Returns null when the hint finds no chapter in this document or finds one that is not a
        // table chapter.
        if (Chapter.GetChapter(document) is not TableChapter chapter)
        {
            return null;
        }
        // Going through the chapter constructor sets For and recomputes Chapter from the resolved
        // chapter, giving an enabled copy with the same PlayItems.
        return new TablePlayParameter(chapter, PlayItems);
    }
}
