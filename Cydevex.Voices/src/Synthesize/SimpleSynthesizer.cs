using System.Threading;
using System.Threading.Tasks;
using Cydevex.Extensions.Audio.Player;
using Cydevex.Voices.Playback;
using Cydevex.Voices.TokenHandlers;

namespace Cydevex.Voices.Synthesize;

/// <summary>
/// テキストを読み上げて再生する
/// </summary>
public sealed class SimpleSynthesizer
{
    private readonly ReadingBuilder _readingBuilder;
    private readonly ISimplePlayer _player;

    public SimpleSynthesizer(ReadingBuilder readingBuilder, ISimplePlayer player)
    {
        _readingBuilder = readingBuilder;
        _player = player;
    }

    /// <summary>
    /// The language and engine of the option seed the reading state; each piece of audio is played
    /// to its end before the next one.
    /// </summary>
    public async Task PlayAsync(string text, SimpleSynthesizerOption option, CancellationToken cancellationToken)
    {
        var state = new TokenHandlerState();
        if (option.Language is not null) state.SetLanguage(option.Language);
        if (option.Engine is not null) state.SetEngine(option.Engine);

        await foreach (var audioData in _readingBuilder.Run(text, state, cancellationToken))
        {
            using var waveStream = await audioData.GetWaveStream(cancellationToken);
            await _player.PlayAsync(waveStream, cancellationToken);
        }
    }
}
