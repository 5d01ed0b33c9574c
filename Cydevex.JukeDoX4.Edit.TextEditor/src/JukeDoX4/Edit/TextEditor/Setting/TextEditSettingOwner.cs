/*
 * Exposes each member of the TextEditSetting value as a bindable property backed by
 * InternalCurrentValue, with the registry from the primary constructor handed to the OptionsOwner
 * base. Every setter follows the same order: compare with the current member and return if equal,
 * raise the changing notification, replace the whole setting with a copy that differs only in that
 * member, then raise the changed notification. The notification arguments are static fields,
 * created once and reused for every change.
 */
using System.Windows.Media;

using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Setting;


using Cydevex.Extensions.Options;

using System.ComponentModel;

using System.Windows;

using System.Windows.Media;

/// <summary>
/// 文書編集のテキストについて設定項目を定義する
/// </summary>
[RecordObservableMember(typeof(TextEditSetting), "CurrentValue", "Internal")]
public sealed class TextEditSettingOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<TextEditSetting> (settingRegistry)
{
    /// <summary>
    /// フォント
    /// </summary>
    public FontFamily FontFamily {
        // Reads through to the current setting on each get, so the value reflects the latest
        // replacement.
        get => InternalCurrentValue.FontFamily;
        set
        {
            // Setting an equal value returns before any notification, so assigning the same font
            // again raises no events and leaves the stored setting untouched.
            if (EqualityComparer<FontFamily>.Default.Equals(InternalCurrentValue.FontFamily, value)) return;

            // Changing is raised while the getter still returns the old font, and Changed only
            // after the replacement, so listeners on either side read the matching value.
            base.OnPropertyChanging(FontFamilyChangingEventArgs);
            // The with expression copies every other member from the current setting, and the
            // previous setting object is left unmodified.
            InternalCurrentValue = InternalCurrentValue with { FontFamily = value };

            base.OnPropertyChanged(FontFamilyChangedEventArgs);
        }
    }

    /// <summary>
    /// フォントスタイル
    /// </summary>
    public FontStyle FontStyle {
        get => InternalCurrentValue.FontStyle;
        set
        {
            // FontStyle is a struct compared by value, so an italic style obtained separately
            // still counts as equal and returns early.
            if (EqualityComparer<FontStyle>.Default.Equals(InternalCurrentValue.FontStyle, value)) return;

            base.OnPropertyChanging(FontStyleChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { FontStyle = value };

            base.OnPropertyChanged(FontStyleChangedEventArgs);
        }
    }

    /// <summary>
    /// フォント太さ
    /// </summary>
    public FontWeight FontWeight {
        get => InternalCurrentValue.FontWeight;
        set
        {
            if (EqualityComparer<FontWeight>.Default.Equals(InternalCurrentValue.FontWeight, value)) return;

            base.OnPropertyChanging(FontWeightChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { FontWeight = value };

            base.OnPropertyChanged(FontWeightChangedEventArgs);
        }
    }

    /// <summary>
    /// フォント幅
    /// </summary>
    public FontStretch FontStretch {
        get => InternalCurrentValue.FontStretch;
        set
        {
            if (EqualityComparer<FontStretch>.Default.Equals(InternalCurrentValue.FontStretch, value)) return;

            base.OnPropertyChanging(FontStretchChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { FontStretch = value };

            base.OnPropertyChanged(FontStretchChangedEventArgs);
        }
    }

    /// <summary>
    /// 前景色
    /// </summary>
    public Color Foreground {
        get => InternalCurrentValue.Foreground;
        set
        {
            // Colours compare by value, so assigning opaque black built with Color.FromRgb(0, 0,
            // 0) over an existing Colors.Black returns early.
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.Foreground, value)) return;

            base.OnPropertyChanging(ForegroundChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { Foreground = value };

            base.OnPropertyChanged(ForegroundChangedEventArgs);
        }
    }

    /// <summary>
    /// 背景色
    /// </summary>
    public Color Background {
        get => InternalCurrentValue.Background;
        set
        {
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.Background, value)) return;

            base.OnPropertyChanging(BackgroundChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { Background = value };

            base.OnPropertyChanged(BackgroundChangedEventArgs);
        }
    }

    /// <summary>
    /// 選択時の前景色
    /// </summary>
    public Color SelectionForeground {
        get => InternalCurrentValue.SelectionForeground;
        set
        {
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.SelectionForeground, value)) return;

            base.OnPropertyChanging(SelectionForegroundChangingEventArgs);
            // The two selection colours are separate members, so changing one raises notifications
            // only for that member.
            InternalCurrentValue = InternalCurrentValue with { SelectionForeground = value };

            base.OnPropertyChanged(SelectionForegroundChangedEventArgs);
        }
    }

    /// <summary>
    /// 選択時の背景色
    /// </summary>
    public Color SelectionBackground {
        get => InternalCurrentValue.SelectionBackground;
        set
        {
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.SelectionBackground, value)) return;

            base.OnPropertyChanging(SelectionBackgroundChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { SelectionBackground = value };

            base.OnPropertyChanged(SelectionBackgroundChangedEventArgs);
        }
    }

    /// <summary>
    /// フォントサイズ
    /// </summary>
    public double FontSize {
        get => InternalCurrentValue.FontSize;
        set
        {
            // EqualityComparer<double>.Default uses double.Equals. Setting 12 over 12 returns
            // early, while setting 14 over 12 raises both notifications around the copy. NaN over
            // NaN also counts as equal, unlike with ==. No range check is made, so zero or
            // negative sizes are stored as given.
            if (EqualityComparer<double>.Default.Equals(InternalCurrentValue.FontSize, value)) return;

            base.OnPropertyChanging(FontSizeChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { FontSize = value };

            base.OnPropertyChanged(FontSizeChangedEventArgs);
        }
    }

    /// <summary>
    /// 入力タグの強調色
    /// </summary>
    public Color TagColor {
        get => InternalCurrentValue.TagColor;
        set {
            // The record's TagColor is the value HighlightingDefinitionProvider turns into the
            // foreground of every tag rule.
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.TagColor, value)) return;

            base.OnPropertyChanging(TagColorChangingEventArgs);
            this.InternalCurrentValue = this.InternalCurrentValue with { TagColor = value };

            base.OnPropertyChanged(TagColorChangedEventArgs);
        }
    }

    /// <summary>
    /// ふりがな色
    /// </summary>
    public Color ReadingColor {
        get => InternalCurrentValue.ReadingColor;
        set {
            if (EqualityComparer<Color>.Default.Equals(InternalCurrentValue.ReadingColor, value)) return;

            base.OnPropertyChanging(ReadingColorChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { ReadingColor = value };

            base.OnPropertyChanged(ReadingColorChangedEventArgs);
        }
    }

    /// <summary>
    /// テキストを折り返すか
    /// </summary>
    public bool WordWrap {
        get => InternalCurrentValue.WordWrap;
        set {
            // With only two possible values, a call either matches and returns, or flips the flag
            // and raises both notifications.
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.WordWrap, value)) return;

            base.OnPropertyChanging(WordWrapChangingEventArgs);
            this.InternalCurrentValue = this.InternalCurrentValue with { WordWrap = value };

            base.OnPropertyChanged(WordWrapChangedEventArgs);
        }
    }

    /// <summary>
    /// 入力タグを自動選択するか
    /// </summary>
    public bool AutoSelectTag {
        // TextEditControl binds DataContext.SettingOwner.AutoSelectTag to the auto-select
        // behaviour's enable flag. The AutoSelectTag name in the notifications must therefore stay
        // equal to this property's name for a name-based binding like that one to pick up changes.
        get => InternalCurrentValue.AutoSelectTag;
        set {
            if (EqualityComparer<bool>.Default.Equals(InternalCurrentValue.AutoSelectTag, value))
                return;


            base.OnPropertyChanging(AutoSelectTagChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { AutoSelectTag = value };

            base.OnPropertyChanged(AutoSelectTagChangedEventArgs);
        }
    }

    /// <summary>
    /// Each args object is created once per type and reused on every change, so no new args are
    /// allocated per notification. The names are plain strings and must be edited by hand if a
    /// property is renamed.
    /// </summary>
    private static readonly PropertyChangingEventArgs FontFamilyChangingEventArgs = new("FontFamily");
    private static readonly PropertyChangedEventArgs FontFamilyChangedEventArgs = new("FontFamily");
    private static readonly PropertyChangingEventArgs FontStyleChangingEventArgs = new("FontStyle");
    private static readonly PropertyChangedEventArgs FontStyleChangedEventArgs = new("FontStyle");
    private static readonly PropertyChangingEventArgs FontWeightChangingEventArgs = new("FontWeight");
    private static readonly PropertyChangedEventArgs FontWeightChangedEventArgs = new("FontWeight");
    private static readonly PropertyChangingEventArgs FontStretchChangingEventArgs = new("FontStretch");
    private static readonly PropertyChangedEventArgs FontStretchChangedEventArgs = new("FontStretch");
    private static readonly PropertyChangingEventArgs ForegroundChangingEventArgs = new("Foreground");
    private static readonly PropertyChangedEventArgs ForegroundChangedEventArgs = new("Foreground");
    private static readonly PropertyChangingEventArgs BackgroundChangingEventArgs = new("Background");
    private static readonly PropertyChangedEventArgs BackgroundChangedEventArgs = new("Background");
    private static readonly PropertyChangingEventArgs SelectionForegroundChangingEventArgs = new("SelectionForeground");
    private static readonly PropertyChangedEventArgs SelectionForegroundChangedEventArgs = new("SelectionForeground");
    private static readonly PropertyChangingEventArgs SelectionBackgroundChangingEventArgs = new("SelectionBackground");
    private static readonly PropertyChangedEventArgs SelectionBackgroundChangedEventArgs = new("SelectionBackground");
    private static readonly PropertyChangingEventArgs FontSizeChangingEventArgs = new("FontSize");
    private static readonly PropertyChangedEventArgs FontSizeChangedEventArgs = new("FontSize");
    private static readonly PropertyChangingEventArgs TagColorChangingEventArgs = new("TagColor");
    private static readonly PropertyChangedEventArgs TagColorChangedEventArgs = new("TagColor");
    private static readonly PropertyChangingEventArgs ReadingColorChangingEventArgs = new("ReadingColor");
    private static readonly PropertyChangedEventArgs ReadingColorChangedEventArgs = new("ReadingColor");
    private static readonly PropertyChangingEventArgs WordWrapChangingEventArgs = new("WordWrap");
    private static readonly PropertyChangedEventArgs WordWrapChangedEventArgs = new("WordWrap");
    /// <summary>
    /// This pair carries the name that the TextEditControl binding path ends with.
    /// </summary>
    private static readonly PropertyChangingEventArgs AutoSelectTagChangingEventArgs = new("AutoSelectTag");
    private static readonly PropertyChangedEventArgs AutoSelectTagChangedEventArgs = new("AutoSelectTag");
}
