using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX4.Playback.LowLevel;

/// <summary>
/// FileList.FileRecord.FileMetadataRecord に記録される再生停止時の位置データを記録するのが目的
/// </summary>
/// <param name="FileListItem"></param>
/// <param name="Chapter"></param>
/// <param name="TextPosition"></param>
/// <param name="TablePosition"></param>
public sealed record PlayPoint(
    FileListItem? FileListItem,
    IChapterLike? Chapter,
    Index? TextPosition, 
    Position2D? TablePosition
    );
