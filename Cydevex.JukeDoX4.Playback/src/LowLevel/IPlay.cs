/*
 * Defines a playback controller over reading units. Reactive properties publish the current unit,
 * its position within the reading count, audio length and audio position, and current and total
 * text. Commands play, pause, stop and step through units, chapters and documents, move in four
 * directions, jump by index or unit, and seek the audio.
 */
using Reactive.Bindings;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel;
public interface IPlay
{
    IReadOnlyReactiveProperty<IReadingUnit> Current { get; }
    IReadOnlyReactiveProperty<int> ReadingCount { get; }
    IReadOnlyReactiveProperty<int> ReadingPosition { get; }
    IReadOnlyReactiveProperty<long> AudioLength { get; }
    IReadOnlyReactiveProperty<long> AudioPosition { get; }
    IReadOnlyReactiveProperty<string> CurrentText { get; }
    IReadOnlyReactiveProperty<string> TotalText { get; }
    bool CanGoTo { get; }
    void Play();
    void Pause();
    void Stop();
    void Next();
    void Previous();
    void GoTo(IReadingUnit target);
    void GoTo(int index);
    void Left();
    void Down();
    void Up();
    void Right();
    void NextChapter();
    void PreviousChapter();
    void NextDocument();
    void PreviousDocument();
    void SeekAudio(long position);
}
