/*
 * Picks the encode profile whose Guid equals the stored setting, falling back to the first
 * profile, and exposes it as a mutable reactive property with a read-only codec derived from it.
 * Edits to the selection stay local until UpdateSetting writes the Guid back to the setting owner.
 * Both reactive properties are added to _d, so disposing releases their subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.JukeDoX4.Recording.Setting;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Recording.Options;

[Disposable("_d")]
public sealed partial class RecordingFormatOption : IDisposable
{
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];
    [IgnoreDataMember] private bool disposedValue;
    private readonly RecordingSettingOwner _recordingSettingBindingProxy;

    public RecordingFormatOption(RecordingSettingOwner recordingSettingBindingProxy, EncodeProfiles encodeProfiles)
    {
        EncodeProfiles = encodeProfiles;
        _recordingSettingBindingProxy = recordingSettingBindingProxy;

        // A stored Guid that matches no profile yields null here and falls through to the first
        // profile; First throws if EncodeProfiles is empty.
        IEncodeProfile? selectedEncoder = EncodeProfiles.FirstOrDefault(x =>
            recordingSettingBindingProxy.EncodeProfile.Equals(x.Guid));
        selectedEncoder ??= EncodeProfiles.First();

        SelectedEncodeProfile = new ReactivePropertySlim<IEncodeProfile>(selectedEncoder).AddTo(_d);
        // Seeded with the current profile's codec so SelectedCodec has a value at once, then
        // tracks every later assignment to SelectedEncodeProfile.
        SelectedCodec = SelectedEncodeProfile.Select(x => x.Codec)
            .ToReadOnlyReactivePropertySlim(SelectedEncodeProfile.Value.Codec)
            .AddTo(_d);
    }

    public EncodeProfiles EncodeProfiles { get; }
    public ReactivePropertySlim<IEncodeProfile> SelectedEncodeProfile { get; }
    public ReadOnlyReactivePropertySlim<ICodec> SelectedCodec { get; }

    /// <summary>
    /// The only path that persists the selection; changing SelectedEncodeProfile alone does not
    /// touch the setting.
    /// </summary>
    public void UpdateSetting()
    {
        _recordingSettingBindingProxy.EncodeProfile = SelectedEncodeProfile.Value.Guid;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
