using Cydevex.Documents.DataModel.Chapter;

namespace Cydevex.JukeDoX4.Recording.Options.Table;

/// <summary>
/// TableIndex is one-based; TableName reads the table's current name on every access.
/// </summary>
public sealed record RecordingItemTableProperty(
	TableChapter Table,
	int TableIndex)
{
	public string TableName => Table.Name.Value;
}
