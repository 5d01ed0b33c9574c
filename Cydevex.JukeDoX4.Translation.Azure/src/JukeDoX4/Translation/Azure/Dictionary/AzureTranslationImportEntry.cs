/*
 * Holds one import candidate: the converted entry, any stored entry found for it, and flags for
 * support and collision. From those flags it derives the preselected action and the actions that
 * can be chosen. ImportAction is the only mutable member. Setting it raises PropertyChanged for
 * bindings, and the import service reads it when writing. NewDescription and OldDescription format
 * both sides for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Dictionary;
using Cydevex.Voices.Dictionary.Import;

namespace Cydevex.JukeDoX4.Translation.Azure.Dictionary
{
  /// <summary>
  ///   Azure翻訳辞書インポートエントリー
  /// </summary>
  public sealed class AzureTranslationImportEntry
    : IImportEntry, INotifyPropertyChanged
  {
    public AzureTranslationImportEntry(
      AzureTranslationEntry entry,
      ImportSupportFlag supportFlag,
      AzureTranslationEntry? exists)
    {
      Entry
        = entry;
      Exists
        = exists;
      SupportFlag
        = supportFlag;
      // SameEntryExists means the imported and stored entries are Equal; any difference gives SameKeyExists.
      ExistFlag
        = GetExistFlag(entry, exists);
      // Assigned to the field directly, so construction raises no PropertyChanged.
      _importAction = GetAction(SupportFlag, ExistFlag);
      AvailableActions = GetActions(SupportFlag, ExistFlag);
    }

    public AzureTranslationEntry Entry { get; }

    /// <summary>
    /// Null when the store had no match at conversion time.
    /// </summary>
    public AzureTranslationEntry? Exists { get; }
    public ImportSupportFlag SupportFlag { get; }
    public ImportExistFlag ExistFlag { get; }

    public ImportAction ImportAction
    {
      get => _importAction;
      // Any value is accepted, including one not listed in AvailableActions.
      set => SetField(ref _importAction, value);
    }

    /// <summary>
    /// Computed once from the flags fixed at construction.
    /// </summary>
    public ImportAction[] AvailableActions { get; }

    public string NewDescription
      => $"{Entry.TranslateFrom} {Entry.TranslateTo} {Entry.TranslateFromLanguage} {Entry.TranslateToLanguage}";

    /// <summary>
    /// Each part falls back to "" when Exists is null, so an entry with nothing stored shows three
    /// spaces.
    /// </summary>
    public string OldDescription
      => $"{Exists?.TranslateFrom??""} {Exists?.TranslateTo??""} {Exists?.TranslateFromLanguage.ToString()??""} {Exists?.TranslateToLanguage.ToString()??""}";

    #region private

    private ImportAction _importAction;

    private static ImportExistFlag
      GetExistFlag(
        AzureTranslationEntry entry,
        AzureTranslationEntry? exists)
    {
      if (exists is null)
      {
        return ImportExistFlag.NotExists;
      }

      return entry.Equals(exists)
        ? ImportExistFlag.SameEntryExists
        : ImportExistFlag.SameKeyExists;
    }

    /// <summary>
    /// Chooses the preselected action. SameEntryExists never writes. SameKeyExists defaults to Safe, which
    /// keeps the stored entry and adds a numbered copy. NotExists defaults to Upsert, whether AsIs
    /// or Converted, so new words are stored by default. Unsupported always gives None.
    /// </summary>
    private static ImportAction GetAction(
      ImportSupportFlag supportFlag,
      ImportExistFlag existFlag)
    {
      switch (existFlag)
      {
        case ImportExistFlag.SameEntryExists:
          // All supported and unsupported cases end in None here.
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              return ImportAction.None;
            case ImportSupportFlag.Converted:
              return ImportAction.None;
            default:
              return ImportAction.None;
          }

        case ImportExistFlag.SameKeyExists:
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              return ImportAction.Safe;
            case ImportSupportFlag.Converted:
              return ImportAction.Safe;
            default:
              // Reached for Unsupported, so such entries are never written.
              return ImportAction.None;
          }

        // Any unrecognised exist flag is treated like NotExists.
        default:
        case ImportExistFlag.NotExists:
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              return ImportAction.Upsert;
            case ImportSupportFlag.Converted:
              return ImportAction.Upsert;
            default:
              return ImportAction.None;
          }
      }
    }

    /// <summary>
    /// Lists the actions offered for choice; each list includes the default from GetAction. Entries
    /// that are SameEntryExists or Unsupported offer only None.
    /// </summary>
    private static ImportAction[]
      GetActions(
        ImportSupportFlag supportFlag,
        ImportExistFlag existFlag)
    {
      switch (existFlag)
      {
        case ImportExistFlag.SameEntryExists:
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              return new[] {ImportAction.None};
            case ImportSupportFlag.Converted:
              return new[] {ImportAction.None};
            default:
              return new[] {ImportAction.None};
          }

        case ImportExistFlag.SameKeyExists:
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              // With a stored entry present, Upsert overwrites it and Safe leaves it in place
              // beside a numbered copy.
              return new[] {ImportAction.Upsert, ImportAction.Safe, ImportAction.None};
            case ImportSupportFlag.Converted:
              return new[] {ImportAction.Upsert, ImportAction.Safe, ImportAction.None};
            default:
              return new[] {ImportAction.None};
          }

        // Unknown exist flags share the NotExists choices, matching GetAction.
        default:
        case ImportExistFlag.NotExists:
          switch (supportFlag)
          {
            case ImportSupportFlag.AsIs:
              // For a new key Safe ends in the same write as Upsert, because SafeUpsert finds
              // nothing stored and calls Upsert directly.
              return new[] {ImportAction.Upsert, ImportAction.Safe, ImportAction.None};
            case ImportSupportFlag.Converted:
              return new[] {ImportAction.Upsert, ImportAction.Safe, ImportAction.None};
            default:
              return new[] {ImportAction.None};
          }
      }
    }


    #endregion


#pragma warning disable CS1591
    public event PropertyChangedEventHandler? PropertyChanged;
#pragma warning restore CS1591

    private void OnPropertyChanged(
      [CallerMemberName] string? propertyName = null)
    {
      // Builds PropertyChangedEventArgs from the caller's member name, which is ImportAction when
      // called through its setter.
      PropertyChanged?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal. Otherwise
    /// it stores the value and notifies.
    /// </summary>
    private bool SetField<T>(
      ref T field,
      T value,
      [CallerMemberName] string? propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
      {
        return false;
      }

      field = value;
      // The field is assigned before the event, so handlers read the new value.
      OnPropertyChanged(propertyName);
      return true;
    }
  }
}
