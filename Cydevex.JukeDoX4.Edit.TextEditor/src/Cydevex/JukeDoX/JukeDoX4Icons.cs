/*
 * Toolbar glyphs, each a one-character string exposed as object and set once, so every read
 * returns the same instance. Several actions share a glyph, so their buttons look alike.
 */
namespace Cydevex.JukeDoX;

/// <summary>
/// ツールバーのアイコン。各アイコンは Segoe MDL2 Assets の文字で、ツールバーはこのフォントで表示します。
/// </summary>
public static class JukeDoX4Icons
{
    public static object Save { get; } = "\uE74E";
    public static object Undo { get; } = "\uE7A7";
    public static object Redo { get; } = "\uE7A6";
    public static object Cut { get; } = "\uE8C6";
    public static object Copy { get; } = "\uE8C8";
    public static object Paste { get; } = "\uE77F";
    public static object Find { get; } = "\uE721";

    public static object PlayAuto { get; } = "\uE768";
    public static object PLayLatestHistory { get; } = "\uE81C";
    public static object PlayEditing { get; } = "\uE8A5";
    public static object PlayFromCaret { get; } = "\uE70F";
    public static object PlaySelected { get; } = "\uE8B3";
    public static object PlaySelectedLoop { get; } = "\uE8EE";
    /// <summary>
    /// Same string as PlayEditing, so these two buttons show the same glyph.
    /// </summary>
    public static object PlayFile { get; } = "\uE8A5";
    public static object PlayFilesFrom { get; } = "\uE8B7";
    public static object PlayCheckedFiles { get; } = "\uE73A";
    public static object PlayChapters { get; } = "\uE8FD";
    public static object PlayCheckedChapters { get; } = "\uE762";

    /// <summary>
    /// All six Record icons share this one string.
    /// </summary>
    public static object RecordText { get; } = "\uE7C8";
    public static object RecordFromCaret { get; } = "\uE7C8";
    public static object RecordSelected { get; } = "\uE7C8";
    public static object RecordSelectedFile { get; } = "\uE7C8";
    public static object RecordTextChapter { get; } = "\uE7C8";
    public static object RecordCheckedTextChapters { get; } = "\uE7C8";
}
