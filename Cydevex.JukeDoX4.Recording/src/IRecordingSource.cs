/*
 * Describes a document range to record, tells whether it is a chapter or a table, and cuts it into
 * recording units.
 */
using Cydevex.Extensions.IO;
using Cydevex.JukeDoX4.Recording.Options;

namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// 録音する文書の範囲です。分割の指定に従って録音単位に分けます。
/// </summary>
public interface IRecordingSource
{
    DocumentOrigin DocumentOrigin { get; }

    bool IsChapter { get; }

    bool IsTable { get; }

    IEnumerable<RecordingUnit> Split(RecordingSplitParameter parameter);
}
