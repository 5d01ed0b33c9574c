/*
 * Enumerates playback modes by their source: file list, chapter or table selector, text editor and
 * table editor.
 */
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Playback;

/// <summary>
/// Written to JSON as member names, so renaming a member changes the stored text.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PlaybackType
{
    Unknown,
    Auto,
    FileListSingle,
    FileListFrom,
    FileListChecked,
    ChapterSelectorPlay,
    ChapterSelectorChecked,
    TableSelectorPlay,
    TableSelectorChecked,
    TextEditorPlay,
    TextEditorAfterCaret,
    TextEditorSelected,
    TextEditorSelectedLoop,
    TableEditorPlay,
    TableEditorPlayCell,
    TableEditorPlayFromCell,
    TableEditorPlaySelectedCell
}
