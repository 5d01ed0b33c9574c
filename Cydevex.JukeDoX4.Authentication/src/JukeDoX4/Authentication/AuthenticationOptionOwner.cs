/*
 * Exposes each field of an AuthenticationOption record as a settable property that raises change
 * notifications. The current record lives in InternalCurrentValue, inherited from OptionsOwner,
 * and the setting registry is passed straight to that base class. Every setter follows the same
 * order. It compares the new value with the current field using the default equality comparer and
 * returns at once if they are equal. Otherwise it raises PropertyChanging, replaces the whole
 * record with a copy, and then raises PropertyChanged.
 */
using System.ComponentModel;

using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;


namespace Cydevex.JukeDoX4.Authentication;

[RecordObservableMember(typeof(AuthenticationOption))]
public sealed class AuthenticationOptionOwner(JsonSettingRegistry settingRegistry)
	: OptionsOwner<AuthenticationOption>(settingRegistry)
{
	#region Constants

	/// <summary>
	/// The event args are cached in static fields and reused for every notification, so a setter
	/// allocates none when a value changes.
	/// </summary>
	private static readonly PropertyChangingEventArgs DataFileChangingEventArgs = new(nameof(DataFile));
	private static readonly PropertyChangedEventArgs DataFileChangedEventArgs = new(nameof(DataFile));
	private static readonly PropertyChangingEventArgs ComputerIdCacheChangingEventArgs = new(nameof(ComputerIdCache));
	private static readonly PropertyChangedEventArgs ComputerIdCacheChangedEventArgs = new(nameof(ComputerIdCache));
	private static readonly PropertyChangingEventArgs OfflineAuthAddressChangingEventArgs = new(nameof(OfflineAuthAddress));
	private static readonly PropertyChangedEventArgs OfflineAuthAddressChangedEventArgs = new(nameof(OfflineAuthAddress));
	private static readonly PropertyChangingEventArgs ShowAuthMessageOnStartupChangingEventArgs = new(nameof(ShowAuthMessageOnStartup));
	private static readonly PropertyChangedEventArgs ShowAuthMessageOnStartupChangedEventArgs = new(nameof(ShowAuthMessageOnStartup));

	#endregion


	public SpecialPath DataFile
	{
		get => InternalCurrentValue.DataFile;
		set
		{
			// An equal value returns early, so no events fire and the record is not replaced.
			if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.DataFile, value)) return;

			OnPropertyChanging(DataFileChangingEventArgs);
			// The record is replaced, not edited: `with` copies it with one field changed.
			// Listeners therefore see the old value during PropertyChanging and the new value
			// during PropertyChanged.
			InternalCurrentValue = InternalCurrentValue with { DataFile = value };
			OnPropertyChanged(DataFileChangedEventArgs);
		}
	}

	public SpecialPath ComputerIdCache
	{
		get => InternalCurrentValue.ComputerIdCache;
		set
		{
			if (EqualityComparer<SpecialPath>.Default.Equals(InternalCurrentValue.ComputerIdCache, value)) return;

			OnPropertyChanging(ComputerIdCacheChangingEventArgs);
			InternalCurrentValue = InternalCurrentValue with { ComputerIdCache = value };
			OnPropertyChanged(ComputerIdCacheChangedEventArgs);
		}
	}

	public string OfflineAuthAddress
	{
		get => InternalCurrentValue.OfflineAuthAddress;
		set
		{
			// The default string comparer is ordinal and case-sensitive, so a change in case alone
			// still raises events; two nulls count as equal.
			if (EqualityComparer<string>.Default.Equals(InternalCurrentValue.OfflineAuthAddress, value)) return;

			OnPropertyChanging(OfflineAuthAddressChangingEventArgs);
			InternalCurrentValue = InternalCurrentValue with { OfflineAuthAddress = value };
			OnPropertyChanged(OfflineAuthAddressChangedEventArgs);
		}
	}

	public bool ShowAuthMessageOnStartup
	{
		get => InternalCurrentValue.ShowAuthMessageOnStartup;
		set
		{
			if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.ShowAuthMessageOnStartup, value))
				return;

			OnPropertyChanging(ShowAuthMessageOnStartupChangingEventArgs);
			InternalCurrentValue = InternalCurrentValue with { ShowAuthMessageOnStartup = value };
			OnPropertyChanged(ShowAuthMessageOnStartupChangedEventArgs);
		}
	}
}
