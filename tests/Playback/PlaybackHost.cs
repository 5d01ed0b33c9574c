using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Prism.Ioc;
using Reactive.Bindings;
using SoundDevice;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.Editor;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Processing;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Playback;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.JukeDoX4.Recording;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.FS;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.FS.Synthesize;
using Cydevex.Voices.FS.Tag;
using Cydevex.Voices.FS.Voice;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.Tags;
using Cydevex.Voices.TokenHandlers;
using JukeDoX4.Tests.Engines;
using JukeDoX4.Tests.FileList;

namespace JukeDoX4.Tests.Playback;

/// <summary>
/// The file list and the playback and recording modules in one container, as the start registers
/// them, speaking with FineSpeech through the engine stand-in (voice/fs/AFS3AT3.DLL next to the
/// tests). The sound card is the SoundDevice stand-in, which plays <c>speed</c> times faster than
/// real time, and the grade is the test's. The text and table editors are WPF views; the test's
/// editor takes their place and notes what playback shows in them.
/// </summary>
internal sealed class PlaybackHost : IDisposable
{
    /// <summary>
    /// The engine stand-in speaks one character in 0.12 s at speed 5, 22050 Hz, 16-bit mono.
    /// </summary>
    public const int BytesPerCharacter = 2 * (int)(22050 * 0.12);

    static PlaybackHost()
    {
        // Recording starts in the user's music folder, which a Linux account may lack; the temp
        // folder stands in for it.
        if (string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic)))
            Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Path.GetTempPath());
    }

    public PlaybackHost(string folder, Grade grade, double speed = 20)
    {
        Files = new FileListHost(folder);
        var container = Files.Container;
        container.RegisterInstance<ITextDocumentContext>(Editor);
        container.RegisterInstance<ITableDocumentContext>(Editor);
        PlaybackModule.RegisterServices(container);
        new RecordingModule().RegisterTypes(container);
        container.RegisterSingleton<ILockProcessService, LockProcessService>();
        container.RegisterInstance<IPlayerFactory>(new SoundDevicePlayerFactory(speed));

        FineSpeechEngineTests.AddFineSpeech(container, folder, grade);
        container.Resolve<PlaybackOptionOwner>().CurrentValue = new PlaybackOption
        {
            HistoryFile = new SpecialPath(Path.Combine(folder, "jukedox4.play-history")),
        };
    }

    public FileListHost Files { get; }

    public EditorContext Editor { get; } = new();

    public IContainerExtension Container => Files.Container;

    public void Dispose()
    {
        Container.Resolve<FsVoiceSynthesizeSystem>().Dispose();
    }
}

/// <summary>
/// The text and table editors as playback sees them: it notes the chapters and tables selected and
/// the cells highlighted while reading.
/// </summary>
internal sealed class EditorContext : ITextDocumentContext, ITableDocumentContext
{
    private readonly List<IChapterLike> _selected = [];
    private readonly List<Position2D> _highlightedCells = [];

    public IReadOnlyList<IChapterLike> Selected { get { lock (_selected) return _selected.ToArray(); } }

    public IReadOnlyList<Position2D> HighlightedCells { get { lock (_highlightedCells) return _highlightedCells.ToArray(); } }

    public IReadOnlyReactiveProperty<IDocumentData?> SelectedDocument { get; } = new ReactivePropertySlim<IDocumentData?>();
    public IReactiveProperty<IChapterLike?> SelectedChapter { get; } = new ReactivePropertySlim<IChapterLike?>();
    public IObservableList<TextChapter> TextChapters { get; } = new ObservableList<TextChapter>();
    public IReactiveProperty<TextChapter?> SelectedTextChapter { get; } = new ReactivePropertySlim<TextChapter?>();
    public IReadonlyObservableList<TextChapter> CheckedTextChapters { get; } = new ObservableList<TextChapter>();
    public IObservableList<TableChapter> TableChapters { get; } = new ObservableList<TableChapter>();
    public IReadonlyObservableList<TableChapter> CheckedTableChapters { get; } = new ObservableList<TableChapter>();
    public IReactiveProperty<TableChapter?> SelectedTableChapter { get; } = new ReactivePropertySlim<TableChapter?>();
    public IReadOnlyReactiveProperty<ObservableRowCollection?> Rows { get; } = new ReactivePropertySlim<ObservableRowCollection?>();
    public IReactiveProperty<IReadOnlyList<Position2D>?> SelectedPositions { get; } = new ReactivePropertySlim<IReadOnlyList<Position2D>?>();
    public IReactiveProperty<Position2D> CurrentPosition { get; } = new ReactivePropertySlim<Position2D>();
    public IReadOnlyReactiveProperty<string?> Text { get; } = new ReactivePropertySlim<string?>();
    public IReadOnlyReactiveProperty<StringSegment> AfterCaret { get; } = new ReactivePropertySlim<StringSegment>(StringSegment.Empty);
    public IReadOnlyReactiveProperty<StringSegment> SelectedText { get; } = new ReactivePropertySlim<StringSegment>(StringSegment.Empty);

    public void TrySelect(TextChapter chapter) { lock (_selected) _selected.Add(chapter); }
    public void TrySelect(TableChapter table) { lock (_selected) _selected.Add(table); }
    public void SetHighlight(Position2D position) { lock (_highlightedCells) _highlightedCells.Add(position); }
    public void SetHighlight(StringSegment position) { }
    public void ResetHighlight() { }
    public void MoveTo(Position2D position2D) { }
    public void MoveTo(StringSegment stringSegment) { }
    public void UpdateText(string text) { }
    public void UpdateSelectedText(string text) { }
}
