/*
 * Holds immutable playback settings as a record. Callers change them with with-expressions, which
 * copy the record, and records compare equal when all their properties match.
 */
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Location;

namespace Cydevex.JukeDoX4.Playback.Setting
{
	public sealed record PlaybackOption
	{
		public bool PlayTextByChapter { get; init; } = false;
		public bool AutoSelectToReading { get; init; } = true;
		public bool ScrollToReading { get; init; } = true;
		public bool TrimReading { get; init; } = true;
		public bool ContextualLoop { get; init; } = false;
		public bool UseExpertLoopOption { get; init; } = false;
		public bool LoopInFileList { get; init; } = false;
		public bool LoopInChapterList { get; init; } = false;
		public bool LoopInReadings { get; init; } = false;

		/// <summary>
		/// Each of these table settings defaults to the enum or type default, which is value zero
		/// for an enum.
		/// </summary>
		public TableOrientationPriority TableOrientationPriority { get; init; } = default;
		public TableHorizontalOrientation TableHorizontalOrientation { get; init; } = default;
		public TableVerticalOrientation TableVerticalOrientation { get; init; } = default;
		public Position2DMoveStrategy TableFreeMoveMode { get; init; } = default;

		/// <summary>
		/// Defaults to 16 entries.
		/// </summary>
		public int HistoryCount { get; init; } = 16;
		/// <summary>
		/// Each instance built without this property set creates its own SpecialPath, pointing at a
		/// file named jukedox4.play-history under the user's Documents special folder.
		/// </summary>
		public SpecialPath HistoryFile { get; init; } = new SpecialPath(Environment.SpecialFolder.MyDocuments, "jukedox4.play-history");
	}
}
