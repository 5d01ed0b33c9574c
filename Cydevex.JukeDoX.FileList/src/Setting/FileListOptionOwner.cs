/*
 * Presents the fields of a FileListOption record as separate properties that can be bound to and
 * that raise change notifications. Every property reads its value from InternalCurrentValue. Every
 * setter follows the same steps: it compares the new value with the current one, raises
 * PropertyChanging, swaps in a copy of the record that differs in that one field, and then raises
 * PropertyChanged. Because each write replaces the whole record, InternalCurrentValue is the
 * single piece of state that all five properties share.
 */
using System.Collections.Generic;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JetBrains.Annotations;
using Cydevex.SourceGenerators.Options;

#nullable enable
namespace Cydevex.JukeDoX.FileList.Setting;

[RecordObservableMember(typeof(FileListOption), "CurrentValue", "Internal", false)]
public sealed class FileListOptionOwner
    : OptionsOwner<FileListOption>,
      INotifyPropertyChanged,
      INotifyPropertyChanging
{
    /// <summary>
    /// The static event-args instances are created once and reused for every notification, so
    /// raising an event allocates nothing. Each pair carries the property name produced by nameof,
    /// which keeps the name in step if the property is renamed.
    /// </summary>
    private static readonly PropertyChangingEventArgs NewFileFolderChangingEventArgs =
        new(nameof(NewFileFolder));

    private static readonly PropertyChangedEventArgs NewFileFolderChangedEventArgs =
        new(nameof(NewFileFolder));

    private static readonly PropertyChangingEventArgs DefaultPlayListChangingEventArgs =
        new(nameof(DefaultPlayList));

    private static readonly PropertyChangedEventArgs DefaultPlayListChangedEventArgs =
        new(nameof(DefaultPlayList));

    private static readonly PropertyChangingEventArgs MostRecentlyUsedListChangingEventArgs =
        new(nameof(MostRecentlyUsedList));

    private static readonly PropertyChangedEventArgs MostRecentlyUsedListChangedEventArgs =
        new(nameof(MostRecentlyUsedList));

    private static readonly PropertyChangingEventArgs SelectNewOpenedFileChangingEventArgs =
        new(nameof(SelectNewOpenedFile));

    private static readonly PropertyChangedEventArgs SelectNewOpenedFileChangedEventArgs =
        new(nameof(SelectNewOpenedFile));

    private static readonly PropertyChangingEventArgs MostRecentlyUsedCollectionCapacityChangingEventArgs =
        new(nameof(MostRecentlyUsedCollectionCapacity));

    private static readonly PropertyChangedEventArgs MostRecentlyUsedCollectionCapacityChangedEventArgs =
        new(nameof(MostRecentlyUsedCollectionCapacity));

    /// <summary>
    /// The constructor only passes the registry on to the base class. The JetBrains NotNull
    /// annotation tells analyzers that callers must not pass null.
    /// </summary>
    public FileListOptionOwner([NotNull] JsonSettingRegistry settingRegistry) :
        base(settingRegistry)
    {
    }

    /// <summary>
    ///     新しいファイルのデフォルトフォルダを表します。
    /// </summary>
    public SpecialPath NewFileFolder
    {
        get => InternalCurrentValue.NewFileFolder;
        set
        {
            // EqualityComparer.Default hands the comparison to SpecialPath's own equality. When an
            // equal value is assigned, the setter returns early and raises neither event.
            if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.NewFileFolder, value))
            {
                return;
            }

            // PropertyChanging is raised before the assignment, so listeners can still read the
            // old value through the getter.
            OnPropertyChanging(NewFileFolderChangingEventArgs);
            // The with expression copies the current record with only NewFileFolder replaced and
            // assigns the copy back. The previous record object is left unchanged.
            InternalCurrentValue = InternalCurrentValue with { NewFileFolder = value };
            // PropertyChanged is raised after the assignment, so a listener that reads the getter
            // here sees the new value.
            OnPropertyChanged(NewFileFolderChangedEventArgs);
        }
    }

    /// <summary>
    ///     起動時にロードするデフォルトのプレイリストを表します。
    /// </summary>
    public SpecialPath DefaultPlayList
    {
        get => InternalCurrentValue.DefaultPlayList;
        set
        {
            if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.DefaultPlayList, value))
            {
                return;
            }

            OnPropertyChanging(DefaultPlayListChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { DefaultPlayList = value };
            OnPropertyChanged(DefaultPlayListChangedEventArgs);
        }
    }

    /// <summary>
    ///     最近使用されたプレイリストが保持されるフォルダを表します。
    /// </summary>
    public SpecialPath MostRecentlyUsedList
    {
        get => InternalCurrentValue.MostRecentlyUsedList;
        set
        {
            if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.MostRecentlyUsedList, value))
            {
                return;
            }

            OnPropertyChanging(MostRecentlyUsedListChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { MostRecentlyUsedList = value };
            OnPropertyChanged(MostRecentlyUsedListChangedEventArgs);
        }
    }

    /// <summary>
    ///     新しく開かれたファイルを自動的に選択するかどうかを示す値を取得または設定します。
    /// </summary>
    public bool SelectNewOpenedFile
    {
        get => InternalCurrentValue.SelectNewOpenedFile;
        set
        {
            // For a bool, assigning the value it already holds is a no-op. For example, setting
            // false while the field is false raises no events.
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.SelectNewOpenedFile, value))
            {
                return;
            }

            OnPropertyChanging(SelectNewOpenedFileChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { SelectNewOpenedFile = value };
            OnPropertyChanged(SelectNewOpenedFileChangedEventArgs);
        }
    }

    /// <summary>
    ///     最近使用したファイルコレクションの容量を取得または設定します。
    /// </summary>
    public int MostRecentlyUsedCollectionCapacity
    {
        get => InternalCurrentValue.MostRecentlyUsedCollectionCapacity;
        set
        {
            if (EqualityComparer<int>.Default.Equals(InternalCurrentValue.MostRecentlyUsedCollectionCapacity, value))
            {
                return;
            }

            OnPropertyChanging(MostRecentlyUsedCollectionCapacityChangingEventArgs);
            // The setter does no range check, so zero or negative capacities are stored in the
            // record exactly as given.
            InternalCurrentValue = InternalCurrentValue with { MostRecentlyUsedCollectionCapacity = value };
            OnPropertyChanged(MostRecentlyUsedCollectionCapacityChangedEventArgs);
        }
    }
}
