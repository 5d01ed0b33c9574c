/*
 * Holds all recording preferences with their defaults. Temporary files and the profile file live
 * under application folders, and MP3 default is the chosen profile, stored by its Guid. Both
 * user-defined lists start empty, notification on finish and overwrite confirmation start on, and
 * the other flags start off.
 */
using System;
using System.Collections.Generic;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Windows.Audio.Recording;
using Cydevex.JukeDoX4.Recording.Options.Splitting;

namespace Cydevex.JukeDoX4.Recording.Setting;

/// <summary>
/// Immutable: change settings with a with-expression. Empty save folders mean "not chosen yet", so
/// the document's own folder or My Music is used.
/// </summary>
public sealed record RecordingSetting
{
    public SpecialPath TempDirectory { get; init; } = new SpecialPath(SpecialDirectory.UserTempApplication, "Recording");
    public SpecialPath EncodeProfileFile { get; init; } = new SpecialPath(SpecialDirectory.UserRoamingApplication, "encode-profiles.json");
    public Guid EncodeProfile { get; init; } = MediaFoundationMp3EncodeProfile.Mp3Default.Guid;
    /// <summary>
    /// Empty by default, yet EncodeProfiles and RecordingSplitterOption still guard against a null
    /// list coming from loaded data.
    /// </summary>
    public IReadOnlyList<IEncodeProfile> UserDefinedEncodeProfiles { get; init; } = [];
    public IReadOnlyList<IRecordingSplitter> UserDefinedSplitters { get; init; } = [];
    public bool UseDefaultSaveFolder { get; init; } = false;
    public bool InitialFixSavePath { get; init; } = false;
    public bool AlwaysFixSavePath { get; init; } = false;
    public bool NotifyOnFinished { get; init; } = true;
    public bool CloseOnFinished { get; init; } = false;
    public bool ConfirmOnOverWrite { get; init; } = true;
    /// <summary>
    /// Neither folder has an initializer, so both start as the type's default value until a
    /// with-expression sets them.
    /// </summary>
    public DirectoryPath SaveFileFolder { get; init; }
    public DirectoryPath SaveFolderBase { get; init; }
}
