/*
 * Wraps one immutable RecordingSetting record in a settings owner that raises
 * INotifyPropertyChanging and INotifyPropertyChanged for each of its thirteen members. The base
 * class is given a JsonSettingRegistry and the shared JSON options, and this class only adds typed
 * properties over InternalCurrentValue. Each getter reads the field from the current record. Each
 * setter checks the new value with EqualityComparer<T>.Default and, if it differs, raises
 * Changing, swaps in a copied record that holds the new value, then raises Changed. The static
 * event-args fields are the only other state, and each setter uses its own Changing and Changed
 * pair.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Windows.Audio.Recording;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.SourceGenerators.Options;


namespace Cydevex.JukeDoX4.Recording.Setting;



/// <summary>
/// Marks CurrentValue of RecordingSetting as an observable member; the second argument matches the
/// InternalCurrentValue name used by every setter below.
/// </summary>
[
    RecordObservableMember(
        typeof(RecordingSetting),
        nameof(RecordingSettingOwner.CurrentValue),
        "Internal",
        false
    )
]
public sealed class RecordingSettingOwner : OptionsOwner<RecordingSetting>, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// One shared options instance serves every load and save of this setting; System.Text.Json
    /// locks options after first use, so they must be complete here.
    /// </summary>
    private static readonly JsonSerializerOptions CustomJsonSerializerOptions =
        new JsonSerializerOptions
        {
            WriteIndented = true,                                           // 改行あり
            AllowTrailingCommas = true,                                     // 末尾カンマ
            IncludeFields = false,                                          // フィールドは保存しない
            DefaultIgnoreCondition = JsonIgnoreCondition.Never,             // 規定値と同じでも保存
            IgnoreReadOnlyProperties = true,                                // 読み取り専用プロパティを無視
            IgnoreReadOnlyFields = true,                                    // 読み取り専用フィールドを無視
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,          // 日本語もエスケープしない
            Converters =                                                    // 文字列として列挙型を記録する
            {
                new JsonStringEnumConverter()
            },
            TypeInfoResolver =                                              // Codec記録用
                new CodecJsonTypeInfoResolver()
        };

    /// <summary>
    /// The registry and the shared serializer options are passed to the base, which owns loading
    /// and saving.
    /// </summary>
    public RecordingSettingOwner(JsonSettingRegistry jsonSettingConfiguration) : base(jsonSettingConfiguration,
        CustomJsonSerializerOptions)
    {
    }

    public SpecialPath TempDirectory
    {
        // The getter reads the live record on every call, so the next get after a setter returns
        // the new value without any copy cached in this class.
        get => InternalCurrentValue.TempDirectory;
        set
        {
            // Equal values return early, so setting the current value again raises no Changing or
            // Changed event and leaves the record instance untouched.
            if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.TempDirectory, value))
            {
                return;
            }

            // Changing uses the TempDirectory name only, so a listener filtering on PropertyName
            // sees nothing from the other properties' setters.
            OnPropertyChanging(TempDirectoryChangingEventArgs);
            // The record is replaced through a with-expression rather than mutated, so anyone
            // holding the previous CurrentValue keeps an unchanged snapshot. Changing fires before
            // this swap and Changed after it, so handlers of Changing still read the old value.
            InternalCurrentValue = InternalCurrentValue with { TempDirectory = value };
            OnPropertyChanged(TempDirectoryChangedEventArgs);
        }
    }

    /// <summary>
    /// EncodeProfile is a Guid, so the check compares by value. Assigning an equal Guid held in a
    /// different variable still returns early with no events.
    /// </summary>
    public System.Guid EncodeProfile
    {
        get => InternalCurrentValue.EncodeProfile;
        set
        {
            // Guid.Empty is not treated specially: it passes through the same comparison and is
            // stored like any other Guid.
            if (EqualityComparer<System.Guid>.Default.Equals(InternalCurrentValue.EncodeProfile, value))
            {
                return;
            }

            OnPropertyChanging(EncodeProfileChangingEventArgs);
            // Only EncodeProfile differs in the copy; every other member of the record is carried
            // over from the previous instance.
            InternalCurrentValue = InternalCurrentValue with { EncodeProfile = value };
            // Changed fires after the swap, so a handler reading EncodeProfile or CurrentValue
            // gets the new Guid.
            OnPropertyChanged(EncodeProfileChangedEventArgs);
        }
    }

    /// <summary>
    /// The getter hands out the list the record holds, not a copy, so callers share that instance
    /// with the record.
    /// </summary>
    public IReadOnlyList<IEncodeProfile> UserDefinedEncodeProfiles
    {
        get => InternalCurrentValue.UserDefinedEncodeProfiles;
        set
        {
            // The list is compared by reference, so assigning a new list with the same items still
            // raises both events, while mutating the current list in place raises none.
            if (EqualityComparer<IReadOnlyList<IEncodeProfile>>.Default.Equals(InternalCurrentValue.UserDefinedEncodeProfiles, value))
            {
                // A null list is compared like any other reference. If the current list is not
                // null, null is not equal to it, so it goes on to be stored.
                return;
            }

            OnPropertyChanging(UserDefinedEncodeProfilesChangingEventArgs);
            // The copied record holds the very list instance passed in. If a caller edits that
            // list afterwards, the stored setting changes with no event.
            InternalCurrentValue = InternalCurrentValue with { UserDefinedEncodeProfiles = value };
            OnPropertyChanged(UserDefinedEncodeProfilesChangedEventArgs);
        }
    }

    /// <summary>
    /// To change one splitter, build a new list and assign it. Editing the current list leaves the
    /// reference equal, so the setter would raise nothing.
    /// </summary>
    public IReadOnlyList<IRecordingSplitter> UserDefinedSplitters
    {
        get => InternalCurrentValue.UserDefinedSplitters;
        set
        {
            // Reference comparison as with the encode profiles: only a different list instance
            // counts as a change.
            if (EqualityComparer<IReadOnlyList<IRecordingSplitter>>.Default.Equals(InternalCurrentValue.UserDefinedSplitters, value))
            {
                return;
            }

            OnPropertyChanging(UserDefinedSplittersChangingEventArgs);
            // As with the other members, the old record keeps the old list, so a snapshot taken
            // before this line still shows the previous splitters.
            InternalCurrentValue = InternalCurrentValue with { UserDefinedSplitters = value };
            OnPropertyChanged(UserDefinedSplittersChangedEventArgs);
        }
    }

    /// <summary>
    /// For a bool the check compares by value. With the current value false, assigning false
    /// returns early, and assigning true raises both events exactly once.
    /// </summary>
    public bool UseDefaultSaveFolder
    {
        get => InternalCurrentValue.UseDefaultSaveFolder;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.UseDefaultSaveFolder, value))
            {
                return;
            }

            OnPropertyChanging(UseDefaultSaveFolderChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { UseDefaultSaveFolder = value };
            OnPropertyChanged(UseDefaultSaveFolderChangedEventArgs);
        }
    }

    /// <summary>
    /// SaveFileFolder and SaveFolderBase are separate record members. Setting one raises events
    /// only under its own name and leaves the other unchanged.
    /// </summary>
    public DirectoryPath SaveFileFolder
    {
        get => InternalCurrentValue.SaveFileFolder;
        set
        {
            // Whether two DirectoryPath values count as equal depends on the Equals that
            // DirectoryPath itself provides, reached through EqualityComparer<T>.Default.
            if (EqualityComparer<DirectoryPath>.Default.Equals(InternalCurrentValue.SaveFileFolder, value))
            {
                return;
            }

            OnPropertyChanging(SaveFileFolderChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { SaveFileFolder = value };
            OnPropertyChanged(SaveFileFolderChangedEventArgs);
        }
    }

    /// <summary>
    /// This setter follows the same sequence as SaveFileFolder. Setting both means two record
    /// copies and two Changing/Changed pairs, one per property.
    /// </summary>
    public DirectoryPath SaveFolderBase
    {
        get => InternalCurrentValue.SaveFolderBase;
        set
        {
            if (EqualityComparer<DirectoryPath>.Default.Equals(InternalCurrentValue.SaveFolderBase, value))
            {
                return;
            }

            OnPropertyChanging(SaveFolderBaseChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { SaveFolderBase = value };
            OnPropertyChanged(SaveFolderBaseChangedEventArgs);
        }
    }

    /// <summary>
    /// InitialFixSavePath and AlwaysFixSavePath are stored independently. Nothing here keeps them
    /// consistent with each other or with UseDefaultSaveFolder.
    /// </summary>
    public bool InitialFixSavePath
    {
        get => InternalCurrentValue.InitialFixSavePath;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.InitialFixSavePath, value))
            {
                return;
            }

            OnPropertyChanging(InitialFixSavePathChangingEventArgs);
            // Each with-expression allocates a new record, so n effective assignments produce n
            // successive CurrentValue instances.
            InternalCurrentValue = InternalCurrentValue with { InitialFixSavePath = value };
            OnPropertyChanged(InitialFixSavePathChangedEventArgs);
        }
    }

    public bool AlwaysFixSavePath
    {
        get => InternalCurrentValue.AlwaysFixSavePath;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.AlwaysFixSavePath, value))
            {
                return;
            }

            OnPropertyChanging(AlwaysFixSavePathChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { AlwaysFixSavePath = value };
            OnPropertyChanged(AlwaysFixSavePathChangedEventArgs);
        }
    }

    /// <summary>
    /// The finish-related flags NotifyOnFinished and CloseOnFinished are independent setters.
    /// Changing both raises two separate Changing/Changed pairs in call order.
    /// </summary>
    public bool NotifyOnFinished
    {
        get => InternalCurrentValue.NotifyOnFinished;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.NotifyOnFinished, value))
            {
                return;
            }

            OnPropertyChanging(NotifyOnFinishedChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { NotifyOnFinished = value };
            OnPropertyChanged(NotifyOnFinishedChangedEventArgs);
        }
    }

    /// <summary>
    /// Setting CloseOnFinished to its current value returns before any event, so a two-way binding
    /// that writes the value back does not loop.
    /// </summary>
    public bool CloseOnFinished
    {
        get => InternalCurrentValue.CloseOnFinished;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.CloseOnFinished, value))
            {
                return;
            }

            OnPropertyChanging(CloseOnFinishedChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { CloseOnFinished = value };
            OnPropertyChanged(CloseOnFinishedChangedEventArgs);
        }
    }

    /// <summary>
    /// ConfirmOnOverWrite uses the same bool value check. A repeated true or false is a no-op.
    /// </summary>
    public bool ConfirmOnOverWrite
    {
        get => InternalCurrentValue.ConfirmOnOverWrite;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.ConfirmOnOverWrite, value))
            {
                return;
            }

            OnPropertyChanging(ConfirmOnOverWriteChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { ConfirmOnOverWrite = value };
            OnPropertyChanged(ConfirmOnOverWriteChangedEventArgs);
        }
    }

    /// <summary>
    /// EncodeProfileFile shares the SpecialPath type with TempDirectory. Its equality check
    /// likewise relies on SpecialPath's own Equals.
    /// </summary>
    public SpecialPath EncodeProfileFile
    {
        get => InternalCurrentValue.EncodeProfileFile;
        set
        {
            if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.EncodeProfileFile, value))
            {
                return;
            }

            OnPropertyChanging(EncodeProfileFileChangingEventArgs);
            // If a Changing handler throws, this swap and the Changed event never run, and the
            // record stays as it was.
            InternalCurrentValue = InternalCurrentValue with { EncodeProfileFile = value };
            OnPropertyChanged(EncodeProfileFileChangedEventArgs);
        }
    }

    /// <summary>
    /// Event args are cached per property so setters allocate nothing; each name comes from nameof,
    /// so renaming a property keeps its event name in step.
    /// </summary>
    private static readonly PropertyChangingEventArgs TempDirectoryChangingEventArgs = new PropertyChangingEventArgs(nameof(TempDirectory));
    /// <summary>
    /// Each setter passes exactly its own Changing and Changed fields. A new property needs both
    /// fields and a setter built in the same order.
    /// </summary>
    private static readonly PropertyChangedEventArgs TempDirectoryChangedEventArgs = new PropertyChangedEventArgs(nameof(TempDirectory));
    private static readonly PropertyChangingEventArgs EncodeProfileChangingEventArgs = new PropertyChangingEventArgs(nameof(EncodeProfile));
    private static readonly PropertyChangedEventArgs EncodeProfileChangedEventArgs = new PropertyChangedEventArgs(nameof(EncodeProfile));
    private static readonly PropertyChangingEventArgs UserDefinedEncodeProfilesChangingEventArgs = new PropertyChangingEventArgs(nameof(UserDefinedEncodeProfiles));
    private static readonly PropertyChangedEventArgs UserDefinedEncodeProfilesChangedEventArgs = new PropertyChangedEventArgs(nameof(UserDefinedEncodeProfiles));
    /// <summary>
    /// Sharing one args instance across all owners works because PropertyChangedEventArgs only
    /// carries the property name and no per-instance data.
    /// </summary>
    private static readonly PropertyChangingEventArgs UserDefinedSplittersChangingEventArgs = new PropertyChangingEventArgs(nameof(UserDefinedSplitters));
    private static readonly PropertyChangedEventArgs UserDefinedSplittersChangedEventArgs = new PropertyChangedEventArgs(nameof(UserDefinedSplitters));
    private static readonly PropertyChangingEventArgs UseDefaultSaveFolderChangingEventArgs = new PropertyChangingEventArgs(nameof(UseDefaultSaveFolder));
    private static readonly PropertyChangedEventArgs UseDefaultSaveFolderChangedEventArgs = new PropertyChangedEventArgs(nameof(UseDefaultSaveFolder));
    private static readonly PropertyChangingEventArgs SaveFileFolderChangingEventArgs = new PropertyChangingEventArgs(nameof(SaveFileFolder));
    private static readonly PropertyChangedEventArgs SaveFileFolderChangedEventArgs = new PropertyChangedEventArgs(nameof(SaveFileFolder));
    private static readonly PropertyChangingEventArgs SaveFolderBaseChangingEventArgs = new PropertyChangingEventArgs(nameof(SaveFolderBase));
    private static readonly PropertyChangedEventArgs SaveFolderBaseChangedEventArgs = new PropertyChangedEventArgs(nameof(SaveFolderBase));
    /// <summary>
    /// The two fix-path properties each get their own pair, so listeners can tell
    /// InitialFixSavePath and AlwaysFixSavePath changes apart by PropertyName.
    /// </summary>
    private static readonly PropertyChangingEventArgs InitialFixSavePathChangingEventArgs = new PropertyChangingEventArgs(nameof(InitialFixSavePath));
    private static readonly PropertyChangedEventArgs InitialFixSavePathChangedEventArgs = new PropertyChangedEventArgs(nameof(InitialFixSavePath));
    private static readonly PropertyChangingEventArgs AlwaysFixSavePathChangingEventArgs = new PropertyChangingEventArgs(nameof(AlwaysFixSavePath));
    private static readonly PropertyChangedEventArgs AlwaysFixSavePathChangedEventArgs = new PropertyChangedEventArgs(nameof(AlwaysFixSavePath));
    private static readonly PropertyChangingEventArgs NotifyOnFinishedChangingEventArgs = new PropertyChangingEventArgs(nameof(NotifyOnFinished));
    private static readonly PropertyChangedEventArgs NotifyOnFinishedChangedEventArgs = new PropertyChangedEventArgs(nameof(NotifyOnFinished));
    private static readonly PropertyChangingEventArgs CloseOnFinishedChangingEventArgs = new PropertyChangingEventArgs(nameof(CloseOnFinished));
    private static readonly PropertyChangedEventArgs CloseOnFinishedChangedEventArgs = new PropertyChangedEventArgs(nameof(CloseOnFinished));
    private static readonly PropertyChangingEventArgs ConfirmOnOverWriteChangingEventArgs = new PropertyChangingEventArgs(nameof(ConfirmOnOverWrite));
    private static readonly PropertyChangedEventArgs ConfirmOnOverWriteChangedEventArgs = new PropertyChangedEventArgs(nameof(ConfirmOnOverWrite));
    /// <summary>
    /// These fields come after the properties in the text, but static field initializers run before
    /// any of them is first read, so a setter never sees them as null.
    /// </summary>
    private static readonly PropertyChangingEventArgs EncodeProfileFileChangingEventArgs = new PropertyChangingEventArgs(nameof(EncodeProfileFile));
    private static readonly PropertyChangedEventArgs EncodeProfileFileChangedEventArgs = new PropertyChangedEventArgs(nameof(EncodeProfileFile));
}
