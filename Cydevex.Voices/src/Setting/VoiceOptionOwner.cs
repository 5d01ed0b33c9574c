/*
 * Manages VoiceOption settings through its OptionsOwner base and raises property-change
 * notifications, with the attribute naming CurrentValue as the observed member.
 */
using System.ComponentModel;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.Voices.Setting;

[RecordObservableMember(typeof(VoiceOption), nameof(CurrentValue), "Internal")]
public sealed partial class VoiceOptionOwner : OptionsOwner<VoiceOption>, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Does no setup of its own and passes the registry straight to the OptionsOwner base
    /// constructor.
    /// </summary>
    public VoiceOptionOwner(JsonSettingRegistry settingRegistry)
        : base(settingRegistry)
    {

    }
}
