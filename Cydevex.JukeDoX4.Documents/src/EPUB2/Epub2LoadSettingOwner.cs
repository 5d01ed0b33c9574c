/*
 * Exposes the Ruby field of the current Epub2LoadSetting record as an observable property. Reads
 * go through InternalCurrentValue. A write that differs raises PropertyChanging, replaces the
 * record with a copy carrying the new mode, and then raises PropertyChanged, so handlers see the
 * old value first and the new one after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Documents.EPUB2;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Documents.EPUB2;

[RecordObservableMember(typeof(Epub2LoadSetting), nameof(OptionsOwner<Epub2LoadSetting>.CurrentValue), "Internal")]
public sealed class Epub2LoadSettingOwner : OptionsOwner<Epub2LoadSetting>
{
    /// <summary>
    /// Event args are cached statically and reused for every change.
    /// </summary>
    private static readonly PropertyChangingEventArgs RubyChangingEventArgs = new(nameof(Ruby));
    private static readonly PropertyChangedEventArgs RubyChangedEventArgs = new(nameof(Ruby));

    public Epub2LoadSettingOwner(JsonSettingRegistry settingRegistry) : base(settingRegistry)
    {
    }

    /// <summary>
    /// ルビ解析方法
    /// </summary>
    public Epub2RubyMode Ruby
    {
        get => InternalCurrentValue.Ruby;
        set
        {
            // Assigning the current mode returns early and raises no events.
            if (EqualityComparer<Epub2RubyMode>.Default.Equals(InternalCurrentValue.Ruby, value))
                return;
            OnPropertyChanging(RubyChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with{ Ruby = value };
            OnPropertyChanged(RubyChangedEventArgs);
        }
    }


}
