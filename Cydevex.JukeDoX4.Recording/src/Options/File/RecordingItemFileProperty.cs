/*
 * An immutable record that pairs a FileListItem with an IDocumentData and declares no other
 * members.
 */
using Cydevex.Documents.DataModel;
using Cydevex.JukeDoX.FileList;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Cydevex.JukeDoX4.Recording.Options.File;

public sealed record RecordingItemFileProperty(
    FileListItem FileListItem,
    IDocumentData DocumentData)
{
}
