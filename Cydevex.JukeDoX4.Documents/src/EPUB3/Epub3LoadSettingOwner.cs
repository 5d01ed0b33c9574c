/*
 * Exposes the Ruby field of the current Epub3LoadSetting record as an observable property. Reads
 * go through InternalCurrentValue. A write that differs raises PropertyChanging, replaces the
 * record with a copy carrying the new mode, and then raises PropertyChanged, so handlers see the
 * old value first and the new one after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Documents.EPUB3;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.EPUB3;

[RecordObservableMember(typeof(Epub3LoadSetting), nameof(OptionsOwner<Epub3LoadSetting>.CurrentValue), "Internal")]
public sealed class Epub3LoadSettingOwner:OptionsOwner<Epub3LoadSetting>
{
    /// <summary>
    /// Event args are cached statically and reused for every change.
    /// </summary>
    private static readonly PropertyChangingEventArgs RubyChangingEventArgs = new(nameof(Ruby));
    private static readonly PropertyChangedEventArgs RubyChangedEventArgs = new(nameof(Ruby));

    public Epub3LoadSettingOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    {
    }

    /// <summary>
    /// ルビ解析方法
    /// </summary>
    public Epub3RubyMode Ruby
    {
        get => InternalCurrentValue.Ruby;
        set
        {
            // Assigning the current mode returns early and raises no events.
            if (EqualityComparer<Epub3RubyMode>.Default.Equals(InternalCurrentValue.Ruby, value))
                return;
            OnPropertyChanging(RubyChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with{ Ruby = value };
            OnPropertyChanged(RubyChangedEventArgs);
        }
    }


}
