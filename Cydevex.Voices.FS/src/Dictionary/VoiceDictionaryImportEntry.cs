/*
 * Wraps one dictionary entry being imported so a GUI can show it and let the user choose what to
 * do with it. The constructor classifies the entry against an optional matching entry. From the
 * support flag and that classification it picks a default import action and the list of actions
 * the user may choose. Only ImportAction can change after construction, and setting it to a new
 * value raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.FS.Dictionary;

/// <summary>
/// ファイルインポートで使う GUI 用エントリ.
/// </summary>
public sealed class VoiceDictionaryImportEntry : INotifyPropertyChanged, IImportEntry
{
    private ImportAction _importAction;

    /// <summary>
    /// 新しいインスタンスを作成.
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="supportFlag"></param>
    /// <param name="exists"></param>
    public VoiceDictionaryImportEntry(VoiceDictionaryEntry entry, ImportSupportFlag supportFlag, VoiceDictionaryEntry? exists)
    {
        Entry = entry;
        Exists = exists;

        SupportFlag = supportFlag;
        // SupportFlag and ExistFlag must be set before the next two calls, because both read these
        // properties.
        ExistFlag = GetExistFlag(entry, exists);

        // Writes the field directly rather than the property, so no PropertyChanged is raised
        // while the object is being built.
        _importAction = GetAction(SupportFlag, ExistFlag);
        AvailableActions = GetActions(SupportFlag, ExistFlag);
    }

    /// <summary>
    /// インポートする辞書エントリ.
    /// </summary>
    public VoiceDictionaryEntry Entry { get; }

    /// <summary>
    /// 後方一致対応の辞書データベース内の辞書の一部と一致している辞書エントリ.
    /// </summary>
    public VoiceDictionaryEntry? Exists { get; }

    /// <summary>
    /// サポート状況のフラグ.
    /// </summary>
    public ImportSupportFlag SupportFlag { get; }

    /// <summary>
    /// 実行中辞書内にエントリが存在するかのフラグ.
    /// </summary>
    public ImportExistFlag ExistFlag { get; }

    /// <summary>
    /// インポートの挙動.
    /// </summary>
    public ImportAction ImportAction
    {
        get => _importAction;
        set => SetProperty(ref _importAction, value);
    }

    /// <summary>
    /// インポート時に選択できるアクション.
    /// </summary>
    public ImportAction[] AvailableActions { get; }

    /// <summary>
    /// インポートする辞書を GUI 用に解説したテキスト.
    /// </summary>
    public string NewDescription => $"{Entry.Word} {Entry.Reading} {Entry.Kind}";

    /// <summary>
    /// 既存辞書を GUI 用に解説したテキスト.
    /// </summary>
    public string OldDescription => $"{Exists?.Word ?? ""} {Exists?.Reading ?? ""} {Exists?.Kind.ToString() ?? ""}";

    /// <summary>
    /// プロパティ更新を知らせるためのオブジェクト.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // The property name comes from CallerMemberName, so a call from the ImportAction setter
        // reports "ImportAction"; with no subscribers nothing happens.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns true only when the value actually changed; onChanged runs after storage is updated
    /// and before listeners are notified.
    /// </summary>
    private bool SetProperty<T>(ref T storage, T value, Action? onChanged = null, [CallerMemberName] string? propertyName = null)
    {
        // An equal value returns early with no assignment, no callback and no event, so
        // re-selecting the current action notifies nothing.
        if (EqualityComparer<T>.Default.Equals(storage, value))
        {
            return false;
        }

        storage = value;
        onChanged?.Invoke();
        OnPropertyChanged(propertyName);

        return true;
    }

    private static ImportExistFlag GetExistFlag(VoiceDictionaryEntry entry, VoiceDictionaryEntry? exists)
    {
        if (exists is null)
        {
            // 無い.
            return ImportExistFlag.NotExists;
        }

        // A match that is not equal to the incoming entry by Equals is treated as a differing
        // entry under the same key.
        return entry.Equals(exists) ? ImportExistFlag.SameEntryExists : ImportExistFlag.SameKeyExists;
    }

    private static ImportAction GetAction(ImportSupportFlag supportFlag, ImportExistFlag existFlag)
    {
        // For example, an AsIs entry with no match defaults to Safe, while a Converted entry with
        // no match defaults to None and is left out unless the user picks another action.
        return (supportFlag, existFlag) switch
        {
            (ImportSupportFlag.AsIs, ImportExistFlag.NotExists) => ImportAction.Safe, // 無い場合は追加が既定値.
            (ImportSupportFlag.AsIs, ImportExistFlag.SameEntryExists) => ImportAction.None, // そのままの場合は無視が既定値.
            (ImportSupportFlag.AsIs, ImportExistFlag.SameKeyExists) => ImportAction.Upsert, // 後方一致可能な辞書内にある場合は置換が既定値.
            (ImportSupportFlag.Converted, ImportExistFlag.NotExists) => ImportAction.None,
            (ImportSupportFlag.Converted, ImportExistFlag.SameEntryExists) => ImportAction.None,
            (ImportSupportFlag.Converted, ImportExistFlag.SameKeyExists) => ImportAction.Upsert,
            _ => ImportAction.None,
        };
    }

    private static ImportAction[] GetActions(ImportSupportFlag supportFlag, ImportExistFlag existFlag)
    {
        // Each default from GetAction is contained in the array returned here for the same pair.
        // When an equal entry already exists, None is the only choice; every other listed pair
        // offers Safe, Upsert and None. Each call allocates a new array.
        return (supportFlag, existFlag) switch
        {
            (ImportSupportFlag.AsIs, ImportExistFlag.NotExists) => new[] { ImportAction.Safe, ImportAction.Upsert, ImportAction.None },
            (ImportSupportFlag.AsIs, ImportExistFlag.SameEntryExists) => new[] { ImportAction.None },
            (ImportSupportFlag.AsIs, ImportExistFlag.SameKeyExists) => new[] { ImportAction.Safe, ImportAction.Upsert, ImportAction.None },
            (ImportSupportFlag.Converted, ImportExistFlag.NotExists) => new[] { ImportAction.Safe, ImportAction.Upsert, ImportAction.None },
            (ImportSupportFlag.Converted, ImportExistFlag.SameEntryExists) => new[] { ImportAction.None },
            (ImportSupportFlag.Converted, ImportExistFlag.SameKeyExists) => new[] { ImportAction.Safe, ImportAction.Upsert, ImportAction.None },
            _ => new[] { ImportAction.None },
        };
    }
}
