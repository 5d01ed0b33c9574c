/*
 * Presents a `TextEditSettingOwner` to the settings view as reactive properties. Color settings
 * are observed on the owner and mapped to cached brushes, plus one pen for the selection border,
 * so the view gets a new brush each time a color changes. Font style, weight and stretch are
 * edited together through one selected `FamilyTypeface`, and each change is written back to the
 * owner. The typeface list follows the owner's `FontFamily`. The `Reset` and `Save` commands
 * forward to the owner.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Extensions.WPF.ViewModels;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Setting;

public sealed class TextEditSettingControlViewModel : BindableBase, IHeaderItemAware
{
    /// <summary>
    /// Holds every subscription and reactive property created in the constructor, so disposing it
    /// tears them all down together.
    /// </summary>
    private readonly CompositeDisposable _d = [];

    private readonly ILogger<TextEditSettingControlViewModel> _logger = LogManager.CreateLogger<TextEditSettingControlViewModel>();

    public string Header { get; } = "テキスト編集設定";

    public TextEditSettingControlViewModel(TextEditSettingOwner settingManager)
    {
        // A null family yields an empty list instead of null. The cast gives both sides of `??` a
        // common `IList` type.
        static IList<FamilyTypeface> GetFontFamilyTypeFaces(FontFamily? x)
        {
            return (IList<FamilyTypeface>?)x?.FamilyTypefaces ?? new List<FamilyTypeface>();
        }

        SettingOwner = settingManager;

        FamilyTypefaces = SettingOwner.ObserveProperty(x => x.FontFamily)
                                      .Select(GetFontFamilyTypeFaces)
                                      .ToReadOnlyReactivePropertySlim(GetFontFamilyTypeFaces(SettingOwner.FontFamily))
                                      .AddTo(_d);

        // Picks the typeface matching the owner's stored style, weight and stretch. This must run
        // after `FamilyTypefaces` exists, because it reads that property's current list.
        var typeface = Find(SettingOwner.FontStyle,
                            SettingOwner.FontWeight,
                            SettingOwner.FontStretch,
                            FamilyTypefaces.Value);
        FamilyTypeface = new ReactivePropertySlim<FamilyTypeface>(typeface);
        // `ReactivePropertySlim` pushes its current value on subscribe, so this immediately writes
        // the found typeface back to the owner. If `Find` fell back to the first entry, the
        // owner's stored style, weight and stretch are replaced at construction.
        FamilyTypeface.Subscribe(OnFamilyTypeFaceChanged).AddTo(_d);

        Foreground = SettingOwner.ObserveProperty(x => x.Foreground)
                                 .Select(SolidColorBrushCache.Get)
                                 .ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.Foreground))
                                 .AddTo(_d);

        Background = SettingOwner.ObserveProperty(x => x.Background)
                                 .Select(SolidColorBrushCache.Get)
                                 .ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.Background))
                                 .AddTo(_d);

        SelectionForeground = SettingOwner.ObserveProperty(x => x.SelectionForeground)
                                          .Select(SolidColorBrushCache.Get)
                                          .ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectionForeground))
                                          .AddTo(_d);

        SelectionBackground = SettingOwner.ObserveProperty(x => x.SelectionBackground)
                                          .Select(SolidColorBrushCache.Get)
                                          .ToReadOnlyReactivePropertySlim(SolidColorBrushCache.Get(SettingOwner.SelectionBackground))
                                          .AddTo(_d);
        // A pen one unit thick in the selection background color, so the border tracks the same
        // setting as the selection fill.
        SelectionBorder = SettingOwner.ObserveProperty(x => x.SelectionBackground)
                                      .Select(x => SolidColorBrushPenCache.Get(x, 1d))
                                      .ToReadOnlyReactivePropertySlim(SolidColorBrushPenCache.Get(SettingOwner.SelectionBackground, 1d))
                                      .AddTo(_d);

        Reset = new ReactiveCommand().WithSubscribe(OnReset).AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave).AddTo(_d);
    }

    public TextEditSettingOwner SettingOwner { get; }

    public ReadOnlyReactivePropertySlim<IList<FamilyTypeface>> FamilyTypefaces { get; }

    public ReactivePropertySlim<FamilyTypeface> FamilyTypeface { get; }

    public ReadOnlyReactivePropertySlim<Brush> Foreground { get; }

    public ReadOnlyReactivePropertySlim<Brush> Background { get; }

    public ReadOnlyReactivePropertySlim<Brush> SelectionForeground { get; }

    public ReadOnlyReactivePropertySlim<Brush> SelectionBackground { get; }

    public ReadOnlyReactivePropertySlim<Pen> SelectionBorder { get; }

    public ReactiveCommand Reset { get; }

    public ReactiveCommand Save { get; }

    /// <summary>
    /// All three components are written together. A null typeface resets each of them to Normal.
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
    /// Returns the first exact match, else the first entry in the list. For example, with
    /// Normal/Bold/Normal stored and only a Normal/Normal/Normal face available, that face is
    /// returned. An empty list makes `First` throw `InvalidOperationException`.
    /// </summary>
    private static FamilyTypeface Find(FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, IList<FamilyTypeface> typefaces)
    {
        var typeface = typefaces.FirstOrDefault(x => IsMatch(x, fontStyle, fontWeight, fontStretch));
        return typeface ?? typefaces.First();
    }

    /// <summary>
    /// Every component must be equal. A face that differs only in weight, such as Bold against
    /// Normal, does not match.
    /// </summary>
    internal static bool IsMatch(FamilyTypeface familyTypeface, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
    {
        return fontStyle == familyTypeface.Style && fontWeight == familyTypeface.Weight && fontStretch == familyTypeface.Stretch;
    }
}
