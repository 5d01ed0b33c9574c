/*
 * Holds an optional start point made of a file item, chapter, text index and table cell, each null
 * unless given.
 */
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.JukeDoX.FileList;
using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

/// <summary>
/// As a record, two instances with equal values in all four members compare equal.
/// </summary>
public sealed record PlayPoint(
    FileListItem? StartItem = default,
    IChapterLike? StartChapter = default,
    Index? TextStartIndex = default,
    Position2D? TableStartCell = default);
