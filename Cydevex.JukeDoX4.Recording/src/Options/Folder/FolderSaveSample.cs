/*
 * Immutable record pairing a file name with a recording unit, compared by value.
 */
namespace Cydevex.JukeDoX4.Recording.Options.Folder;

public sealed record FolderSaveSample(string FileName, RecordingUnit RecordingUnit);
