/*
 * Exposes each field of the stored PlayerOption record as its own settable property with change
 * notification. Every getter reads InternalCurrentValue, and every setter follows the same steps.
 * It returns early when the new value equals the current one, raises PropertyChanging, swaps in a
 * copy of the record that differs in that one field, then raises PropertyChanged. These setters
 * never mutate the record; they only replace it.
 */
using System.ComponentModel;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Windows.Audio.Player;
using Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Playback.Setting;

[RecordObservableMember(typeof(PlayerOption), nameof(PlayerOptionOwner.CurrentValue), "Internal")]
public sealed class PlayerOptionOwner
    : OptionsOwner<PlayerOption> {
    /// <summary>
    /// Event args are built once per property and reused by every change, so a setter allocates
    /// only the new record; each pair carries the property name that listeners match on.
    /// </summary>
    private static readonly PropertyChangingEventArgs PlayerTypeChangingEventArgs = new(nameof(PlayerType));
    private static readonly PropertyChangedEventArgs PlayerTypeChangedEventArgs = new(nameof(PlayerType));
    private static readonly PropertyChangingEventArgs WasapiDeviceChangingEventArgs = new(nameof(WasapiDevice));
    private static readonly PropertyChangedEventArgs WasapiDeviceChangedEventArgs = new(nameof(WasapiDevice));
    private static readonly PropertyChangingEventArgs WasapiLatencyChangingEventArgs = new(nameof(WasapiLatency));
    private static readonly PropertyChangedEventArgs WasapiLatencyChangedEventArgs = new(nameof(WasapiLatency));
    private static readonly PropertyChangingEventArgs DirectShowDeviceChangingEventArgs = new(nameof(DirectShowDevice));
    private static readonly PropertyChangedEventArgs DirectShowDeviceChangedEventArgs = new(nameof(DirectShowDevice));
    private static readonly PropertyChangingEventArgs DirectShowLatencyChangingEventArgs = new(nameof(DirectShowLatency));
    private static readonly PropertyChangedEventArgs DirectShowLatencyChangedEventArgs = new(nameof(DirectShowLatency));
    private static readonly PropertyChangingEventArgs WaveOutDeviceChangingEventArgs = new(nameof(WaveOutDevice));
    private static readonly PropertyChangedEventArgs WaveOutDeviceChangedEventArgs = new(nameof(WaveOutDevice));
    private static readonly PropertyChangingEventArgs WaveOutLatencyChangingEventArgs = new(nameof(WaveOutLatency));
    private static readonly PropertyChangedEventArgs WaveOutLatencyChangedEventArgs = new(nameof(WaveOutLatency));
    private static readonly PropertyChangingEventArgs VolumeChangingEventArgs = new(nameof(Volume));
    private static readonly PropertyChangedEventArgs VolumeChangedEventArgs = new(nameof(Volume));

    /// <summary>
    /// The settings registry is only passed on to the base class.
    /// </summary>
    public PlayerOptionOwner(JsonSettingRegistry settingRegistry)
        : base(settingRegistry) {}

    /// <inheritdoc cref="PlayerOption.PlayerType"/>
    public string PlayerType {
        get => InternalCurrentValue.PlayerType;
        set {
            // Default string equality is ordinal and case-sensitive, so going from "Speakers" to
            // "speakers" counts as a change, while null to null does not.
            if (EqualityComparer<string>.Default.Equals(InternalCurrentValue.PlayerType, value)) {
                return;
            }

            // Changing is raised while the getter still returns the old value, and Changed after
            // the swap, so handlers of each event see the before and after states.
            OnPropertyChanging(PlayerTypeChangingEventArgs);
            // The with expression copies the record with only PlayerType replaced, leaving every
            // other option as it was.
            InternalCurrentValue = InternalCurrentValue with {
                PlayerType = value,
            };
            OnPropertyChanged(PlayerTypeChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.WasapiDevice"/>
    public string WasapiDevice {
        get => InternalCurrentValue.WasapiDevice;
        set {
            if (EqualityComparer<string>.Default.Equals(InternalCurrentValue.WasapiDevice, value)) {
                return;
            }

            // Nothing validates the value before the swap, so an empty device name is stored and
            // reported like any other.
            OnPropertyChanging(WasapiDeviceChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                WasapiDevice = value,
            };
            OnPropertyChanged(WasapiDeviceChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.WasapiLatency"/>
    public int WasapiLatency {
        get => InternalCurrentValue.WasapiLatency;
        set {
            // Latency values are compared exactly, and no range is checked here, so zero or
            // negative values are stored as given.
            if (EqualityComparer<int>.Default.Equals(InternalCurrentValue.WasapiLatency, value)) {
                return;
            }

            OnPropertyChanging(WasapiLatencyChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                WasapiLatency = value,
            };
            OnPropertyChanged(WasapiLatencyChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.DirectShowDevice"/>
    public string DirectShowDevice {
        get => InternalCurrentValue.DirectShowDevice;
        set {
            if (EqualityComparer<string>.Default.Equals(InternalCurrentValue.DirectShowDevice, value)) {
                return;
            }

            OnPropertyChanging(DirectShowDeviceChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                DirectShowDevice = value,
            };
            OnPropertyChanged(DirectShowDeviceChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.DirectShowLatency"/>
    public int DirectShowLatency {
        get => InternalCurrentValue.DirectShowLatency;
        set {
            if (EqualityComparer<int>.Default.Equals(InternalCurrentValue.DirectShowLatency, value)) {
                return;
            }

            OnPropertyChanging(DirectShowLatencyChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                DirectShowLatency = value,
            };
            OnPropertyChanged(DirectShowLatencyChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.WaveOutDevice"/>
    public string WaveOutDevice {
        get => InternalCurrentValue.WaveOutDevice;
        set {
            if (EqualityComparer<string>.Default.Equals(InternalCurrentValue.WaveOutDevice, value)) {
                return;
            }

            OnPropertyChanging(WaveOutDeviceChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                WaveOutDevice = value,
            };
            OnPropertyChanged(WaveOutDeviceChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.WaveOutLatency"/>
    public int WaveOutLatency {
        get => InternalCurrentValue.WaveOutLatency;
        set {
            if (EqualityComparer<int>.Default.Equals(InternalCurrentValue.WaveOutLatency, value)) {
                return;
            }

            OnPropertyChanging(WaveOutLatencyChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with {
                WaveOutLatency = value,
            };
            OnPropertyChanged(WaveOutLatencyChangedEventArgs);
        }
    }

    /// <inheritdoc cref="PlayerOption.Volume"/>
    public float Volume {
        get => InternalCurrentValue.Volume;
        set {
            // float.Equals treats NaN as equal to NaN and 0 as equal to -0, so setting NaN twice,
            // or switching between 0 and -0, raises no events.
            if (EqualityComparer<float>.Default.Equals(InternalCurrentValue.Volume, value)) {
                return;
            }

            OnPropertyChanging(VolumeChangingEventArgs);
            // Volume is stored as given; this setter does no clamping to a range.
            InternalCurrentValue = InternalCurrentValue with {
                Volume = value,
            };
            OnPropertyChanged(VolumeChangedEventArgs);
        }
    }
}
