/*
 * An immutable record that carries one StringSegment of text, named BeforeText.
 */
using Microsoft.Extensions.Primitives;

namespace Cydevex.JukeDoX4.Recording.Options.Chapter;

public sealed record RecordingItemTextProperty(StringSegment BeforeText);
