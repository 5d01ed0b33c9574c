/*
 * Backs an editor for recording encode profiles. The selected profile is kept in two-way sync with
 * the Guid stored in the owner settings, and choosing a profile loads its codec and parameters
 * into editable reactive properties. Changing the codec refreshes the lists of supported sample
 * rates, bit depths and channels and resets each current value to the first entry. Any change to
 * the codec or those values recomputes the bitrate list and moves Bitrate to the nearest allowed
 * value. The commands create a profile from the current fields, remove the selected profile, or
 * reset or save the owner settings. Dispose releases the disposables collected in _d.
 */
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;


using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.Extensions.Windows.Audio.Recording;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Recording.Setting;

[Disposable(nameof(_d))]
[Logging(nameof(StaticLogger), "_logger")]
public sealed class RecordingSettingViewModel : IHeaderItemAware, IDisposable
{
    public string Header { get; } = "録音設定";
    [IgnoreDataMember]
    private readonly ILogger<RecordingSettingViewModel> _logger = LogManager.CreateLogger<RecordingSettingViewModel>();
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    public RecordingSettingViewModel(RecordingSettingOwner setting,
                                     IReadOnlyList<ICodec> codecRegistry,
                                     EncodeProfiles encodeProfiles) {
        Setting = setting;
        CodecRegistry = codecRegistry;
        EncodeProfiles = encodeProfiles;
        // Reading converts the stored Guid into the matching profile and falls back to the first
        // profile when no Guid matches. Writing goes through ConvertBack, which stores only the
        // profile's Guid.
        SelectedEncodeProfile = setting.ToReactivePropertySlimAsSynchronized(x => x.EncodeProfile, arg => EncodeProfiles.FirstOrDefault(x => arg.Equals(x.Guid)) ?? EncodeProfiles.First(), ConvertBack).AddTo(_d);
        ProfileName = new ReactivePropertySlim<string>("新しい録音設定", ReactivePropertyMode.Default).AddTo(_d);

        // Starts with the first codec, so the registry must contain at least one entry.
        SelectedCodec = new ReactivePropertySlim<ICodec>(codecRegistry[0], ReactivePropertyMode.Default).AddTo(_d);
        // Each source list follows SelectedCodec and is seeded with the current codec's list, so
        // its Value is already filled when it is read below.
        SamplingRateSource = SelectedCodec.Select(x => x.SupportedSampleRate)
                                          .ToReadOnlyReactivePropertySlim(SelectedCodec.Value.SupportedSampleRate)
                                          .AddTo(_d);
        BitsSource = SelectedCodec.Select(x => x.SupportedBitDepth)
                                  .ToReadOnlyReactivePropertySlim(SelectedCodec.Value.SupportedBitDepth)
                                  .AddTo(_d);
        ChannelSource = SelectedCodec.Select(x => x.SupportedChannel)
                                     .ToReadOnlyReactivePropertySlim(SelectedCodec.Value.SupportedChannel)
                                     .AddTo(_d);

        // Each current value starts at index 0 of its source list, so every codec must report at
        // least one option.
        SamplingRate = new ReactivePropertySlim<int>(SamplingRateSource.Value[0], ReactivePropertyMode.Default).AddTo(_d);
        Bits = new ReactivePropertySlim<int>(BitsSource.Value[0], ReactivePropertyMode.Default).AddTo(_d);
        Channel = new ReactivePropertySlim<int>(ChannelSource.Value[0], ReactivePropertyMode.Default).AddTo(_d);
        // With Default mode each slim property replays its value on subscribe, so CombineLatest
        // emits at once and the empty seed is replaced before Bitrate reads index 0 below.
        BitrateValues = SelectedCodec.CombineLatest(SamplingRate, Bits, Channel,
                                                    (codec, sr, b, c) => new List<int>(codec.GetSupportedBitrate(sr, b, c).Select(x => x)))
                       .ToReadOnlyReactivePropertySlim<IReadOnlyList<int>>([])
                       .AddTo(_d);
        Bitrate = new ReactivePropertySlim<int>(BitrateValues.Value[0], ReactivePropertyMode.Default).AddTo(_d);

        EnableAacAntiNoise = new ReactivePropertySlim<bool>(true, ReactivePropertyMode.Default).AddTo(_d);
        AacAntiNoisePower = new ReactivePropertySlim<int>(16, ReactivePropertyMode.Default).AddTo(_d);

        // When the codec changes, these reset the sample rate, bit depth and channel to the new
        // codec's first options, and each reset in turn recomputes BitrateValues.
        SamplingRateSource.Subscribe(x => SamplingRate.Value = x[0]).AddTo(_d);
        BitsSource.Subscribe(x => Bits.Value = x[0]).AddTo(_d);
        ChannelSource.Subscribe(x => Channel.Value = x[0]).AddTo(_d);
        // Keeps the nearest bitrate rather than resetting it. For example, with values [128, 192,
        // 256] and Bitrate 160, the distances 32, 32 and 96 tie, and MinBy takes the first of
        // them, 128. An empty list leaves Bitrate unchanged.
        BitrateValues.Subscribe(values => {
            if (values.Count > 0) {
                var closest = values.MinBy(x => Math.Abs(x - Bitrate.Value));
                Bitrate.Value = closest;
            }
        }).AddTo(_d);
        // Sets the codec first because that triggers the resets above. The switch then overwrites
        // those defaults with the profile's stored values. The codec is matched by name and falls
        // back to the first registry entry. A profile type not listed here keeps the codec
        // defaults.
        SelectedEncodeProfile.Subscribe(e => {
            SelectedCodec.Value = CodecRegistry.FirstOrDefault(x => e.Codec.Name.Equals(x.Name)) ?? CodecRegistry[0];
            switch (e) {
                case MediaFoundationAacEncodeProfile p:
                    ProfileName.Value = p.Name;
                    SamplingRate.Value = p.SampleRate;
                    // Media Foundation profiles carry no bit depth, so it is fixed at 16.
                    Bits.Value = 16;
                    Channel.Value = p.Channel;
                    Bitrate.Value = p.Bitrate;
                    EnableAacAntiNoise.Value = p.EnableAntiNoise;
                    AacAntiNoisePower.Value = p.AntiNoisePower;
                    break;
                case MediaFoundationMp3EncodeProfile p:
                    ProfileName.Value = p.Name;
                    SamplingRate.Value = p.SampleRate;
                    Bits.Value = 16;
                    Channel.Value = p.Channel;
                    Bitrate.Value = p.Bitrate;
                    break;
                case MediaFoundationWmaEncodeProfile p:
                    ProfileName.Value = p.Name;
                    SamplingRate.Value = p.SampleRate;
                    Bits.Value = 16;
                    // WMA profiles store no channel count, so the value is fixed at 2.
                    Channel.Value = 2;
                    Bitrate.Value = p.Bitrate;
                    break;
                case WaveEncodeProfile p:
                    ProfileName.Value = p.Name;
                    SamplingRate.Value = p.SampleRate;
                    Bits.Value = p.Bits;
                    Channel.Value = p.Channel;
                    // WAV profiles store no bitrate, so the value is taken from the first entry of
                    // the list computed for the values just set.
                    Bitrate.Value = BitrateValues.Value[0];
                    break;
            }
        });

        // Each command's handler subscription is added to _d along with the command itself.
        Add = new ReactiveCommand().WithSubscribe(OnAdd, x => x.AddTo(_d)).AddTo(_d);
        // Remove can execute only while CanRemove is true for the currently selected profile.
        Remove = SelectedEncodeProfile.Select(arg => EncodeProfiles.CanRemove(arg)).ToReactiveCommand().WithSubscribe(OnRemove, x => x.AddTo(_d)).AddTo(_d);
        Reset = new ReactiveCommand().WithSubscribe(OnReset, x => x.AddTo(_d)).AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave, x => x.AddTo(_d)).AddTo(_d);
        Guid ConvertBack(IEncodeProfile arg) => arg.Guid;
    }
    public RecordingSettingOwner Setting { get; }
    public EncodeProfiles EncodeProfiles { get; }

    public ReactivePropertySlim<IEncodeProfile> SelectedEncodeProfile { get; }
    public ReactivePropertySlim<string> ProfileName { get; }
    public IReadOnlyList<ICodec> CodecRegistry { get; }
    public ReactivePropertySlim<ICodec> SelectedCodec { get; }
    public ReadOnlyReactivePropertySlim<IReadOnlyList<int>> SamplingRateSource { get; }
    public ReadOnlyReactivePropertySlim<IReadOnlyList<int>> BitsSource { get; }
    public ReadOnlyReactivePropertySlim<IReadOnlyList<int>> ChannelSource { get; }
    public ReactivePropertySlim<int> SamplingRate { get; }
    public ReactivePropertySlim<int> Bits { get; }
    public ReactivePropertySlim<int> Channel { get; }
    public ReadOnlyReactivePropertySlim<IReadOnlyList<int>> BitrateValues { get; }
    public ReactivePropertySlim<int> Bitrate { get; }
    public ReactivePropertySlim<bool> EnableAacAntiNoise { get; }
    public ReactivePropertySlim<int> AacAntiNoisePower { get; }

    public ReactiveCommand Add { get; }
    public ReactiveCommand Remove { get; }
    public ReactiveCommand Reset { get; }
    public ReactiveCommand Save { get; }

    /// <summary>
    /// Builds a profile of the type that matches the selected codec and gives it a new Guid. The
    /// WMA profile takes no channel and the WAV profile takes no bitrate. Any other codec yields
    /// null, and nothing is added. A new profile is saved immediately.
    /// </summary>
    void OnAdd() {
        var p = (SelectedCodec.Value switch {
            MediaFoundationAacCodec => (IEncodeProfile)new MediaFoundationAacEncodeProfile(Guid.NewGuid(), ProfileName.Value, Bitrate.Value, SamplingRate.Value, Channel.Value, EnableAacAntiNoise.Value, AacAntiNoisePower.Value),
            MediaFoundationMp3Codec => new MediaFoundationMp3EncodeProfile(Guid.NewGuid(), ProfileName.Value, Bitrate.Value, SamplingRate.Value, Channel.Value),
            MediaFoundationWmaCodec => new MediaFoundationWmaEncodeProfile(Guid.NewGuid(), ProfileName.Value, Bitrate.Value, SamplingRate.Value),
            Wav => new WaveEncodeProfile(Guid.NewGuid(), ProfileName.Value, SamplingRate.Value, Bits.Value, Channel.Value),
            _ => default
        }) ?? default;
        if (p != null) {
            EncodeProfiles.Add(p);
            EncodeProfiles.Save();
        }
    }

    void OnRemove() {
        // Checks CanRemove again when the command runs, because enablement alone is an observed
        // state.
        if (SelectedEncodeProfile.Value is IEncodeProfile p && EncodeProfiles.CanRemove(p)) {
            EncodeProfiles.Remove(p);
            EncodeProfiles.Save();
        }
    }

    /// <summary>
    /// Acts on the owner settings, not on the profile list; the list is saved by Add and Remove.
    /// </summary>
    void OnReset() {
        Setting.Reset();
    }

    void OnSave() {
        Setting.Save();
    }

    #region Disposable
    [IgnoreDataMember]
    
    private bool disposedValue;

    public void Dispose() {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposedValue makes repeated calls do nothing. The finalizer passes false, which skips _d.
    /// </summary>
    private void Dispose(bool disposing) {
        if (!disposedValue) {
            if (disposing) {
                _d.Dispose();
            }
            disposedValue = true;
        }
    }

    ~RecordingSettingViewModel() {
        Dispose(disposing: false);
    }
    #endregion

    #region Logging
    /// <summary>
    /// The logger is named after the class and is referenced by the Logging attribute above.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(RecordingSettingViewModel));
    #endregion
}
