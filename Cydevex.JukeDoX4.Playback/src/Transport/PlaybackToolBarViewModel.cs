/*
 * Builds the playback toolbar from five buttons (play, pause, stop, previous and next) with a
 * splitter between stop and previous. Each button pairs a can-execute state from the playback
 * service with the service method it runs. Every button is added to _d, so disposing this view
 * model disposes them all. The splitter is not added to _d.
 */
using System.Reactive.Disposables;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.WPF.ToolBar;
using Cydevex.JukeDoX4.Playback.LowLevel;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback.Transport;

/// <summary>
/// シェルのツールバーに置く再生操作のボタンです。各ボタンは再生中の <see cref="PlaybackService"/> に渡ります。
/// アイコンは Segoe MDL2 Assets の文字です。
/// </summary>
[Disposable("_d")]
public sealed partial class PlaybackToolBarViewModel : IDisposable
{
    public PlaybackToolBarViewModel(PlaybackService playbackService)
    {
        Toolbar =
        [
            new ToolBarButtonSource("再生", "\uE768", "再生", playbackService.CanPlay, playbackService.Play).AddTo(_d),
            new ToolBarButtonSource("一時停止", "\uE769", "一時停止", playbackService.CanPause, playbackService.Pause).AddTo(_d),
            new ToolBarButtonSource("停止", "\uE71A", "停止", playbackService.CanStop, playbackService.Stop).AddTo(_d),
            new ToolBarSplitterSource(),
            new ToolBarButtonSource("前へ", "\uE892", "前へ", playbackService.CanPrevious, playbackService.Previous).AddTo(_d),
            new ToolBarButtonSource("次へ", "\uE893", "次へ", playbackService.CanNext, playbackService.Next).AddTo(_d),
        ];
    }

    /// <summary>
    /// Set only in the constructor and has no setter, so the toolbar contents are fixed for the
    /// life of the view model.
    /// </summary>
    public IReadOnlyList<IToolBarSource> Toolbar { get; }
}
