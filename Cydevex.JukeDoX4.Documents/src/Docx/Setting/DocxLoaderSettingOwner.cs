/*
 * Exposes the PreferredLoader field of the DocxLoaderSetting record held by the owner as a
 * bindable property. Reads come from the internal current value. A write replaces the whole record
 * with a modified copy, raising the changing event before the swap and the changed event after it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.Docx.Setting;

[RecordObservableMember(typeof(DocxLoaderSetting), "CurrentValue", "Internal", false)]
public sealed class DocxLoaderSettingOwner : OptionsOwner<DocxLoaderSetting>, INotifyPropertyChanged, INotifyPropertyChanging
{
	/// <summary>
	/// The event args are cached statically, so every notification reuses one instance instead of
	/// allocating a new one.
	/// </summary>
	private static readonly PropertyChangingEventArgs PreferredLoaderChangingEventArgs = new PropertyChangingEventArgs("PreferredLoader");
	private static readonly PropertyChangedEventArgs PreferredLoaderChangedEventArgs = new PropertyChangedEventArgs("PreferredLoader");
	public DocxLoaderSettingOwner(JsonSettingRegistry settingRegistry)
		: base(settingRegistry)
	{
	}

	public string PreferredLoader
	{
		get
		{
			return base.InternalCurrentValue.PreferredLoader;
		}
		set
		{
			// An equal value, including null replacing null, skips both the replacement and the
			// events.
			if (!EqualityComparer<string>.Default.Equals(base.InternalCurrentValue.PreferredLoader, value))
			{
				OnPropertyChanging(PreferredLoaderChangingEventArgs);
				// The record is copied with the new value and assigned back rather than changed in
				// place.
				base.InternalCurrentValue = base.InternalCurrentValue with
				{
					PreferredLoader = value
				};
				OnPropertyChanged(PreferredLoaderChangedEventArgs);
			}
		}
	}
}
