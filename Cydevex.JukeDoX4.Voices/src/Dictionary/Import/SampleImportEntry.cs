/*
 * Holds one import entry's support and existence flags, chosen action and new versus old
 * descriptions, defaulting to an upsert of an entry that does not exist yet.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Voices.Dictionary.Import;

using System;
using System.Linq;

namespace Cydevex.JukeDoX4.Voices.Dictionary.Import;

public class SampleImportEntry : ObservableObject, IImportEntry
{
    public ImportSupportFlag SupportFlag { get; set; }
    public ImportExistFlag ExistFlag { get; set; } = ImportExistFlag.NotExists;
    public ImportAction ImportAction { get; set; } = ImportAction.Upsert;
    /// <summary>
    /// Lists every ImportAction value in declaration order; like the other auto-properties, setting
    /// it raises no change notification.
    /// </summary>
    public ImportAction[] AvailableActions { get; set; } = Enum.GetValues<ImportAction>().ToArray();

    public string NewDescription { get; set; } = "";
    public string OldDescription { get; set; } = "";

    public SampleImportEntry() : base()
    {
    }
}
