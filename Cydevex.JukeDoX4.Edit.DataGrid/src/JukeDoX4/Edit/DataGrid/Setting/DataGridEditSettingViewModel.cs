/*
 * Binds a table-edit settings page to a DataGridEditSettingOwner. It turns the owner's cell color
 * settings into brush and pen properties that follow later changes, and it lists the typefaces of
 * the owner's current font family. The selected typeface starts as the one matching the owner's
 * stored style, weight and stretch, and every later choice writes those three values back to the
 * owner. The Reset and Save commands pass straight through to the owner. Every subscription is
 * added to one CompositeDisposable, and Dispose releases them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using Microsoft.Extensions.Logging;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;


namespace Cydevex.JukeDoX4.Edit.DataGrid.Setting;

[Disposable(nameof(_d))]
[Logging(nameof(StaticLogger), nameof(_logger))]
public sealed partial class DataGridEditSettingViewModel : IHeaderItemAware, IDisposable
{
	[IgnoreDataMember]
	private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(DataGridEditSettingViewModel));

	[IgnoreDataMember]
	private readonly ILogger<DataGridEditSettingViewModel> _logger = LogManager.CreateLogger<DataGridEditSettingViewModel>();
	/// <summary>
	/// Collects every subscription and derived property made in the constructor, so one Dispose
	/// call detaches them all from the owner.
	/// </summary>
	[IgnoreDataMember]
	private readonly CompositeDisposable _d = [];



	#region DateType

	/// <summary>
	/// Makes a second Dispose call, or the finalizer after Dispose, return without doing anything.
	/// </summary>
	[IgnoreDataMember]
	private bool disposedValue;

	#endregion


	public string Header { get; } = "テーブル編集設定";


	public DataGridEditSettingViewModel(DataGridEditSettingOwner settingManager)
	{
		SettingOwner = settingManager;

		// A null FontFamily gives an empty list instead of null. ObserveProperty pushes the
		// current value when subscribed, so FamilyTypefaces.Value already reflects the owner's
		// font when it is read below.
		FamilyTypefaces = SettingOwner
			.ObserveProperty(x => x.FontFamily)
			.Select(x => (IList<FamilyTypeface>?)x?.FamilyTypefaces ?? [])
			.ToReadOnlyReactivePropertySlim([], mode: ReactivePropertyMode.Default)
			.AddTo(_d);

		// The stored font values are captured before the subscription below, because that
		// subscription can overwrite them on the owner.
		FontStyle fontStyle = SettingOwner.FontStyle;
		FontWeight fontWeight = SettingOwner.FontWeight;
		FontStretch fontStretch = SettingOwner.FontStretch;
		FamilyTypeface? familyTypeface = Find(fontStyle, fontWeight, fontStretch, FamilyTypefaces.Value);

		// In Default mode the property raises its latest value on Subscribe, so
		// OnFamilyTypeFaceChanged runs at once with the found typeface. If Find had to fall back
		// to the first typeface, its style, weight and stretch replace the owner's stored ones.
		FamilyTypeface = new(familyTypeface, mode: ReactivePropertyMode.Default);
		FamilyTypeface.Subscribe(OnFamilyTypeFaceChanged).AddTo(_d);

		// Each color property maps through SolidColorBrushCache, so equal colors share a brush.
		// The cache is also used to build the starting value from the owner's current color.
		NormalCellForeground = SettingOwner
			.ObserveProperty(x => x.NormalCellForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.NormalCellForeground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		NormalCellBackground = SettingOwner
			.ObserveProperty(x => x.NormalCellBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.NormalCellBackground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		SelectionCellForeground = SettingOwner
			.ObserveProperty(x => x.SelectedCellForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectedCellForeground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		SelectionCellBackground = SettingOwner
			.ObserveProperty(x => x.SelectedCellBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectedCellBackground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		EditingCellForeground = SettingOwner
			.ObserveProperty(x => x.EditingCellForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.EditingCellForeground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		EditingCellBackground = SettingOwner
			.ObserveProperty(x => x.EditingCellBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.EditingCellBackground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		EditingCellSelectionForeground = SettingOwner
			.ObserveProperty(x => x.EditingCellSelectionForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.EditingCellSelectionForeground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		EditingCellSelectionBackground = SettingOwner
			.ObserveProperty(x => x.EditingCellSelectionBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.EditingCellSelectionBackground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		// The border pen reuses the editing-selection background color, with a thickness of 1.
		EditingCellSelectionBorder = SettingOwner
			.ObserveProperty(x => x.EditingCellSelectionBackground)
			.Select(x => SolidColorBrushPenCache.Get(x, 1))
			.ToReadOnlyReactivePropertySlim(SolidColorBrushPenCache.Get(SettingOwner.EditingCellSelectionBackground, 1), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		ReadingCellForeground = SettingOwner
			.ObserveProperty(x => x.ReadingCellForeground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.ReadingCellForeground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);
		ReadingCellBackground = SettingOwner
			.ObserveProperty(x => x.ReadingCellBackground)
			.Select(SolidColorBrushCache.Get)
			.ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.ReadingCellBackground), mode: ReactivePropertyMode.Default)
			.AddTo(_d);

		Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
		Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
	}


	public DataGridEditSettingOwner SettingOwner { get; }


	public ReadOnlyReactivePropertySlim<IList<FamilyTypeface>> FamilyTypefaces { get; }
	public ReactivePropertySlim<FamilyTypeface?> FamilyTypeface { get; }

	public ReadOnlyReactivePropertySlim<Brush> NormalCellForeground { get; }
	public ReadOnlyReactivePropertySlim<Brush> NormalCellBackground { get; }
	public ReadOnlyReactivePropertySlim<Brush> SelectionCellForeground { get; }
	public ReadOnlyReactivePropertySlim<Brush> SelectionCellBackground { get; }
	public ReadOnlyReactivePropertySlim<Brush> EditingCellForeground { get; }
	public ReadOnlyReactivePropertySlim<Brush> EditingCellBackground { get; }
	public ReadOnlyReactivePropertySlim<Brush> EditingCellSelectionForeground { get; }
	public ReadOnlyReactivePropertySlim<Brush> EditingCellSelectionBackground { get; }
	public ReadOnlyReactivePropertySlim<Pen> EditingCellSelectionBorder { get; }
	public ReadOnlyReactivePropertySlim<Brush> ReadingCellForeground { get; }
	public ReadOnlyReactivePropertySlim<Brush> ReadingCellBackground { get; }


	public ReactiveCommand Reset { get; }
	/// <summary>現在の設定を保存します。</summary>
	public ReactiveCommand Save { get; }


	/// <summary>
	/// A null typeface, which is what an empty typeface list gives, resets all three values to
	/// Normal.
	/// </summary>
	private void OnFamilyTypeFaceChanged(FamilyTypeface? typeface)
	{
		SettingOwner.FontStyle = typeface?.Style ?? FontStyles.Normal;
		SettingOwner.FontWeight = typeface?.Weight ?? FontWeights.Normal;
		SettingOwner.FontStretch = typeface?.Stretch ?? FontStretches.Normal;
	}

	private void OnReset()
	{
		SettingOwner.Reset();
	}

	private void OnSave()
	{
		SettingOwner.Save();
	}

	/// <summary>
	/// Returns the typeface whose style, weight and stretch all match. If none matches, it returns
	/// the first in the list, and null if the list is empty. For example, Italic/Bold/Normal with
	/// only Normal/Normal/Normal present returns that Normal typeface.
	/// </summary>
	private static FamilyTypeface? Find(FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, IList<FamilyTypeface> typefaces) => typefaces
		.FirstOrDefault(x => fontStyle == x.Style && fontWeight == x.Weight && fontStretch == x.Stretch)
		?? typefaces.FirstOrDefault();


	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Releases the subscriptions only when called from Dispose. On the finalizer path it touches
	/// no managed objects and only sets the flag.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposedValue)
		{
			return;
		}

		if (disposing)
		{
			_d.Dispose();
		}

		disposedValue = true;
	}

	/// <summary>
	/// Runs only if Dispose was never called, because Dispose suppresses finalization.
	/// </summary>
	~DataGridEditSettingViewModel()
	{
	    Dispose(false);
	}
}
