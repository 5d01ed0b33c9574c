using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Recording.Options.Table;

/// <summary>
/// The zero-based position with its one-based column (X) and row (Y) numbers.
/// </summary>
public sealed record RecordingItemTableCellProperty(
	Position2D TableCellPosition,
	int TableCellX,
	int TableCellY);
