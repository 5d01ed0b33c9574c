/*
 * Holds file-list settings with defaults: a folder for new files, paths for the default playlist
 * and the recently used list, the new-file selection switch, and that list's capacity.
 */
using Cydevex.Extensions.Location;
using System;

namespace Cydevex.JukeDoX.FileList.Setting;

public sealed record FileListOption
{

    public SpecialPath NewFileFolder { get; init; } = new(Environment.SpecialFolder.MyDocuments, "");

    public SpecialPath DefaultPlayList { get; init; } = new(SpecialDirectory.UserRoamingApplication, "jukedox4.playlist");

    public SpecialPath MostRecentlyUsedList { get; init; } = new(SpecialDirectory.UserRoamingApplication, "jukedox4.mru");

    /// <summary>
    /// FileListSelector reads this on each collection change.
    /// </summary>
    public bool SelectNewOpenedFile { get; init; } = true;

    public int MostRecentlyUsedCollectionCapacity { get; init; } = 10;

}
