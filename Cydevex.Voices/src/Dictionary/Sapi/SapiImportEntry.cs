/*
 * Pairs a SAPI dictionary entry to be imported with the entry already in the database, if there is
 * one, and with its support flag. The constructor classifies the pair as not existing, same entry
 * or same key. From that class and the support flag it sets a default import action and the list
 * of actions on offer. Only the chosen action can change, and it raises PropertyChanged when it
 * does. The description strings show each entry as word, reading and language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.Voices.Dictionary.Sapi;

/// <summary>
/// SAPI 辞書エントリーを利用する、インポート エントリーを示します。
/// </summary>
public sealed class SapiImportEntry(SapiEntry entry, ImportSupportFlag supportFlag, SapiEntry? exists) : INotifyPropertyChanged, IImportEntry
{
    /// <summary>
    /// The default action is worked out once at construction. For example, a null existing entry
    /// with AsIs gives NotExists and then Upsert. With Converted it gives None, although
    /// AvailableActions still offers Upsert, Safe and None. ExistFlag and AvailableActions call
    /// GetExistFlag again with the same arguments, so all three values agree.
    /// </summary>
    private ImportAction _importAction = GetAction(supportFlag, GetExistFlag(entry, exists));


    /// <summary>
    /// インポートしようとするセットを取得します。
    /// </summary>
    public SapiEntry Entry { get; } = entry;

    /// <summary>
    /// データベースに既にあるセットを取得します。
    /// </summary>
    public SapiEntry? Exists { get; } = exists;

    /// <summary>
    /// サポート フラグを取得します。
    /// </summary>
    public ImportSupportFlag SupportFlag { get; } = supportFlag;

    /// <summary>
    /// 存在フラグを取得します。
    /// </summary>
    public ImportExistFlag ExistFlag { get; } = GetExistFlag(entry, exists);

    /// <summary>
    /// インポートにあたり実行される動作を、取得、設定します。
    /// </summary>
    public ImportAction ImportAction
    {
        get => _importAction;
        // CallerMemberName gives SetProperty the name ImportAction, so listeners hear about a
        // change only when a different value is stored.
        set => SetProperty(ref _importAction, value);
    }

    /// <summary>
    /// インポートにあたり実行が可能な動作の一覧を取得します。
    /// </summary>
    public ImportAction[] AvailableActions { get; } = GetActions(supportFlag, GetExistFlag(entry, exists));


    /// <summary>
    /// インポートしようとするセットの説明を取得します。
    /// </summary>
    public string NewDescription => $"{Entry.Word} {Entry.Reading} {Entry.Language}";

    /// <summary>
    /// データベースに既にあるセットの説明を取得します。
    /// </summary>
    public string OldDescription => $"{Exists?.Word ?? ""} {Exists?.Reading ?? ""} {Exists?.Language.Value ?? ""}";


    /// <summary>
    /// プロパティ値が変更されたときに発生するイベントを定義します。
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;



    /// <inheritdoc cref="PropertyChanged"/>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <inheritdoc cref="PropertyChanged"/>
    private bool SetProperty<T>(
        ref T storage,
        T value,
        Action? onChanged = null,
        [CallerMemberName] string? propertyName = null)
    {
        // An equal value leaves the field as it is, raises no event and returns false, so setting
        // the same action twice sends no notification.
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;

        storage = value;
        // The optional callback runs after the new value is stored and before the event, so both
        // see the updated field.
        onChanged?.Invoke();
        OnPropertyChanged(propertyName);

        // True tells the caller that the value changed and the event was raised.
        return true;
    }


    /// <summary>
    /// エントリーと既存のエントリーの有無を取得します。
    /// </summary>
    private static ImportExistFlag GetExistFlag(SapiEntry entry, SapiEntry? exists)
    {
        // With no existing entry the result is NotExists, whatever the new entry holds.
        if (exists is null) return ImportExistFlag.NotExists;

        // A non-null existing entry that equals the new one counts as SameEntryExists. Any other
        // existing entry counts as SameKeyExists, and GetAction then falls back to Safe or None
        // rather than Upsert.
        var isSameEntry = entry.Equals(exists);
        return isSameEntry ? ImportExistFlag.SameEntryExists : ImportExistFlag.SameKeyExists;
    }

    /// <summary>
    /// サポート フラグと既存の有無から取るべき動作を取得します。
    /// </summary>
    private static ImportAction GetAction(ImportSupportFlag supportFlag, ImportExistFlag existFlag) => existFlag switch
    {
        ImportExistFlag.SameEntryExists => supportFlag switch
        {
            ImportSupportFlag.AsIs => ImportAction.None,
            ImportSupportFlag.Converted => ImportAction.None,
            _ => ImportAction.None,
        },

        ImportExistFlag.SameKeyExists => supportFlag switch
        {
            ImportSupportFlag.AsIs => ImportAction.Safe,
            ImportSupportFlag.Converted => ImportAction.Safe,
            _ => ImportAction.None,
        },

        _ => supportFlag switch
        {
            ImportSupportFlag.AsIs => ImportAction.Upsert,
            ImportSupportFlag.Converted => ImportAction.None,
            _ => ImportAction.None
        },
    };

    /// <summary>
    /// サポート フラグと既存の有無から取り得る取るべき動作を取得します。
    /// </summary>
    private static ImportAction[] GetActions(ImportSupportFlag supportFlag, ImportExistFlag existFlag) => existFlag switch
    {
        ImportExistFlag.SameEntryExists => supportFlag switch
        {
            ImportSupportFlag.AsIs => [ImportAction.None],
            ImportSupportFlag.Converted => [ImportAction.None],
            _ => [ImportAction.None],
        },

        ImportExistFlag.SameKeyExists => supportFlag switch
        {
            ImportSupportFlag.AsIs => [ImportAction.Upsert, ImportAction.Safe, ImportAction.None],
            ImportSupportFlag.Converted => [ImportAction.Upsert, ImportAction.Safe, ImportAction.None],
            _ => [ImportAction.None],
        },

        _ => supportFlag switch
        {
            ImportSupportFlag.AsIs => [ImportAction.Upsert, ImportAction.Safe, ImportAction.None],
            ImportSupportFlag.Converted => [ImportAction.Upsert, ImportAction.Safe, ImportAction.None],
            _ => [ImportAction.None]
        },
    };
}
