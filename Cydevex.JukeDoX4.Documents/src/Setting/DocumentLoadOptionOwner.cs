/*
 * Exposes the two directory paths of the held DocumentLoadOption as separate bindable properties.
 * Each setter ignores an equal value; otherwise it raises a changing notification, swaps in a new
 * record with only that path changed, then raises a changed notification.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Documents.DataModel.Loading;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.Setting;

[RecordObservableMember(typeof(DocumentLoadOption), nameof(OptionsOwner<DocumentLoadOption>.CurrentValue))]
public sealed class DocumentLoadOptionOwner : OptionsOwner<DocumentLoadOption>
{
    /// <summary>
    /// Static and read-only, so all instances share these argument objects and a setter allocates
    /// none per change.
    /// </summary>
    private static readonly PropertyChangingEventArgs TempDirectoryChangingEventArgs = new(nameof(TempDirectory));
    private static readonly PropertyChangedEventArgs TempDirectoryChangedEventArgs = new(nameof(TempDirectory));
    private static readonly PropertyChangingEventArgs ModifyingDirectoryChangingEventArgs = new(nameof(ModifyingDirectory));
    private static readonly PropertyChangedEventArgs ModifyingDirectoryChangedEventArgs = new(nameof(ModifyingDirectory));

    public DocumentLoadOptionOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    {
    }

    public SpecialPath TempDirectory
    {
        get => InternalCurrentValue.TempDirectory;
        set
        {
            // An equal path returns early, so no notification fires and the record is left as it
            // is.
            if (Equals(InternalCurrentValue.TempDirectory, value))
                return;
            // Raised before the swap, so handlers still read the old path.
            OnPropertyChanging(TempDirectoryChangingEventArgs);
            // The with-expression builds a new record and keeps the other members.
            InternalCurrentValue = InternalCurrentValue with { TempDirectory = value };
            OnPropertyChanged(TempDirectoryChangedEventArgs);
        }
    }

    public SpecialPath ModifyingDirectory
    {
        get => InternalCurrentValue.ModifyingDirectory;
        set
        {
            // Same rule as the temp directory setter: an equal path raises no notifications.
            if (Equals(InternalCurrentValue.ModifyingDirectory, value))
                return;
            OnPropertyChanging(ModifyingDirectoryChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { ModifyingDirectory = value };
            OnPropertyChanged(ModifyingDirectoryChangedEventArgs);
        }
    }
}
