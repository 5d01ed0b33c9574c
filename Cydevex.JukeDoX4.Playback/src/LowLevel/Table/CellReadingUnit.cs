/*
 * Turns one table cell's text into audio for playback, generating it once and then replaying it
 * from a cache. GetAudioData fills the cache on its first call by draining GenerateSource.
 * GenerateSource builds a new TokenHandlerState, applies the playback parameters to it and passes
 * the cell text to the reading builder. Later calls yield the stored list. A unit created with
 * read set to false counts as empty and yields nothing.
 */
using CommunityToolkit.HighPerformance;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Text;
using Cydevex.JukeDoX4.Playback.Setting;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table {

    public sealed class CellReadingUnit : IReadingUnit {

        private readonly ObservableCell _cell;

        /// <summary>
        /// When false, the cell counts as empty and produces no audio, whatever its text.
        /// </summary>
        private readonly bool _read;

        private readonly PlaybackParameter _playbackParameter;

        private readonly ReadingBuilder _readingBuilder;

        public List<IAudioData> AudioCache { get; private set; } = new();

        public CellReadingUnit(ObservableCell cell, Position2D position2D, bool read, PlaybackParameter playbackParameter, ReadingBuilder readingBuilder) {
            _cell = cell;
            _read = read;
            _playbackParameter = playbackParameter;
            _readingBuilder = readingBuilder;
            Position2D = position2D;
        }

        public Position2D Position2D { get; }

        public bool AudioGenerated { get; private set; }

        public bool IsEmpty() {

            if (!_read) {
                return true;
            }

            return _cell.TextValue.IsNullOrWhiteSpace();
        }

        public async IAsyncEnumerable<IAudioData> GetAudioData([EnumeratorCancellation] CancellationToken cancellationToken) {

            if (_read) {

                // first fill cache..
                if (!AudioGenerated) {
                    // Generation happens once per unit, and later enumerations replay the cached
                    // list without calling the reading builder again.
                    await FillAudioDataCache(cancellationToken);
                }

                // ..then return audio
                foreach (var audioData in AudioCache) {
                    yield return audioData;
                }
            }
        }

        private async Task FillAudioDataCache(CancellationToken token) {

            var audioCache = new List<IAudioData>();

            // consume the source
            await foreach (var data in GenerateSource(token)) {
                audioCache.Add(data);
            }

            // set result
            AudioCache = audioCache;
            AudioGenerated = true;
        }

        private IAsyncEnumerable<IAudioData> GenerateSource(CancellationToken cancellationToken) {

            // if told not to read, return an empty sequence
            if (!_read) {
                return AsyncEnumerable.Empty<IAudioData>();
            }

            // Each run starts from a new state with the parameters applied.
            var playbackState = new TokenHandlerState();
            _playbackParameter.Apply(playbackState);

            return _readingBuilder.Run(_cell.TextValue, playbackState, cancellationToken);
        }
    }
}
