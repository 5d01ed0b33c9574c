/*
 * Represents one candidate entry in a dictionary import, paired with the stored entry that shares
 * its key, if there is one. The constructor compares the two to set an exist flag, then combines
 * that flag with the given support flag to pick a default import action and the list of actions a
 * user may choose from. Only ImportAction can change after construction, and it raises
 * PropertyChanged so bound views see the new choice. The two description strings render the new
 * and old entries for display.
 */
using Cydevex.Voices.Dictionary.Import;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cydevex.Voices.HitVoice.Dictionary;

public sealed class HitVoiceDictionaryImportEntry : INotifyPropertyChanged, IImportEntry
{
    public HitVoiceDictionaryImportEntry(HitVoiceEntry entry, ImportSupportFlag supportFlag, HitVoiceEntry exists)
    {
        Entry = entry;
        // Exists may be null when nothing is stored under the key; GetExistFlag and OldDescription
        // both allow for that.
        Exists = exists;

        SupportFlag = supportFlag;
        ExistFlag = GetExistFlag(entry, exists);

        // Both flags must be set first, since the default action and the choices depend on them.
        // For example, AsIs with SameKeyExists gives Upsert.
        _importAction = GetAction(SupportFlag, ExistFlag);
        AvailableActions = GetActions(SupportFlag, ExistFlag);
    }

    public HitVoiceEntry Entry { get; }

    public HitVoiceEntry Exists { get; }

    public ImportSupportFlag SupportFlag { get; }

    public ImportExistFlag ExistFlag { get; }

    private ImportAction _importAction;
    /// <summary>
    /// The setter does not check that the value is one of AvailableActions.
    /// </summary>
    public ImportAction ImportAction { get => _importAction; set => SetProperty(ref _importAction, value); }

    public ImportAction[] AvailableActions { get; }

    /// <summary>
    /// Entry is dereferenced directly here, so it must not be null.
    /// </summary>
    public string NewDescription => $"{Entry.Word} {Entry.Reading} {Entry.Hinshi}";

    /// <summary>
    /// With no stored entry, every part is empty and the result is just two spaces.
    /// </summary>
    public string OldDescription => $"{Exists?.Word ?? ""} {Exists?.Reading ?? ""} {Exists?.Hinshi}";


    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    private bool SetProperty<T>(ref T storage, T value, Action? onChanged = null, [CallerMemberName] string? propertyName = null)
    {
        // Assigning the current value returns false and raises no PropertyChanged event.
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;

        storage = value;

        if (onChanged != null)
            onChanged();

        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// The entry argument must not be null, because Equals is called on it.
    /// </summary>
    private static ImportExistFlag GetExistFlag(HitVoiceEntry entry, HitVoiceEntry exists)
    {
        // SameEntryExists or SameKeyExists depends only on HitVoiceEntry.Equals.
        if (exists == null)
            return ImportExistFlag.NotExists;
        else if (entry.Equals(exists))
            return ImportExistFlag.SameEntryExists;
        else
            return ImportExistFlag.SameKeyExists;
    }

    /// <summary>
    /// Any exist flag other than the two named ones, including NotExists, falls to the last arm.
    /// </summary>
    private static ImportAction GetAction(ImportSupportFlag supportFlag, ImportExistFlag existFlag)
    {
        // An identical entry is always skipped. A differing entry is overwritten under AsIs or
        // Converted. A new entry is imported only under AsIs, so Converted skips it.
        return existFlag switch
        {
            ImportExistFlag.SameEntryExists => supportFlag switch
            {
                ImportSupportFlag.AsIs => ImportAction.None,
                ImportSupportFlag.Converted => ImportAction.None,
                _ => ImportAction.None
            },
            ImportExistFlag.SameKeyExists => supportFlag switch
            {
                ImportSupportFlag.AsIs => ImportAction.Upsert,
                ImportSupportFlag.Converted => ImportAction.Upsert,
                _ => ImportAction.None
            },
            _ => supportFlag switch
            {
                ImportSupportFlag.AsIs => ImportAction.Safe,
                ImportSupportFlag.Converted => ImportAction.None,
                _ => ImportAction.None
            },
        };
    }

    /// <summary>
    /// For a differing or new entry under AsIs or Converted, the choices are Safe, Upsert and None
    /// in that order. So Converted with a new entry defaults to None but can still be switched to
    /// Safe or Upsert.
    /// </summary>
    private static ImportAction[] GetActions(ImportSupportFlag supportFlag, ImportExistFlag existFlag)
    {
        // Other support flags, and an identical entry, offer only None, so the chosen default is
        // always among these choices.
        return existFlag switch
        {
            ImportExistFlag.SameEntryExists => supportFlag switch
            {
                ImportSupportFlag.AsIs => [ImportAction.None],
                ImportSupportFlag.Converted => [ImportAction.None],
                _ => [ImportAction.None]
            },
            ImportExistFlag.SameKeyExists => supportFlag switch
            {
                ImportSupportFlag.AsIs => [ImportAction.Safe, ImportAction.Upsert, ImportAction.None],
                ImportSupportFlag.Converted => [ImportAction.Safe, ImportAction.Upsert, ImportAction.None],
                _ => [ImportAction.None]
            },
            _ => supportFlag switch
            {
                ImportSupportFlag.AsIs => [ImportAction.Safe, ImportAction.Upsert, ImportAction.None],
                ImportSupportFlag.Converted => [ImportAction.Safe, ImportAction.Upsert, ImportAction.None],
                _ => [ImportAction.None]
            },
        };
    }
}
