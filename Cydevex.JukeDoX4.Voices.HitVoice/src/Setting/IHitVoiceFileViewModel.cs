/*
 * Contract for a view model describing one HitVoice voice file: read-only reactive state for the
 * enabled flag, DLL path, voice directory, their validity and status text, plus search,
 * default-search and refresh commands. Implementations need disposing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Reactive.Bindings;
using Reactive.Bindings.Disposables;
using Cydevex.Extensions.PathDevice;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

public interface IHitVoiceFileViewModel : IDisposable, INotifyPropertyChanged
{
    string? Name { get; }
    IReadOnlyReactiveProperty<bool> Enabled { get; }
    IReadOnlyReactiveProperty<string?> DllFile { get; }
    IReadOnlyReactiveProperty<string?> VoiceDirectory { get; }
    IReadOnlyReactiveProperty<bool> IsValidDll { get; }
    IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
    IReadOnlyReactiveProperty<string?> Status { get; }
    ReactiveCommand SearchDefault { get; }
    ReactiveCommand Search { get; }
    ReactiveCommand Refresh { get; }
}
