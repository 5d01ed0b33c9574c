/*
 * Turns Azure synthesis sources into a playable wave stream. Each call merges the current Azure
 * and common voice options, applies the stored option difference, and has the synthesizer write
 * audio bytes into a pipe and hand the wave format to a bag. Once synthesis ends, the writer is
 * completed, the pipe is copied into memory, and the bytes are wrapped with that format.
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.Serialization;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using NAudio.Wave;

using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;

using ZLogger;

namespace Cydevex.Voices.Azure.Synthesize;

[Logging("StaticLogger", "_logger")]
internal sealed partial class AzureAudioData(
  IEnumerable<AzureSynthesizeSource> source
  , IReadOnlyList<ReadingToken> tokens
  , AzureSynthesizer synthesizer
  , IOptionsMonitor<AzureVoiceOption> azureVoiceOption
  , IOptionsMonitor<AzureVoiceConfiguration> azureConfiguration
  , IOptionsMonitor<VoiceOption> commonOption
  , AzureVoiceOptionDiff optionDiff
) : IAudioData
{
    private readonly IReadOnlyList<AzureSynthesizeSource> _source = source.ToReadOnlyList();
    [IgnoreDataMember]
    private readonly ILogger<AzureAudioData> _logger = LogManager.CreateLogger<AzureAudioData>();
    
    public IReadOnlyList<ReadingToken> Tokens { get; } = tokens;

    /// <summary>
    /// Settable, unlike Tokens, so callers can replace it while Tokens keeps the constructor list.
    /// </summary>
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; } = tokens;


    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        var pipe = new Pipe();
        var waveFormat = new LockBag<WaveFormat>();
        // Options are read through CurrentValue on every call, so configuration changes take
        // effect on the next synthesis.
        var option = azureVoiceOption.CurrentValue;
        var commonVoiceOption = commonOption.CurrentValue;
        var voiceOption = option.Apply(commonVoiceOption);
        var diff = optionDiff.Apply(voiceOption);
        var config = azureConfiguration.CurrentValue;
        await synthesizer.Synthesize(_source, diff, config, pipe.Writer, waveFormat, token)
          .ConfigureAwait(false);
        // Completing the writer marks the end of data, which lets the copy below finish.
        await pipe.Writer.CompleteAsync()
          .ConfigureAwait(false);
        using var ms = new MemoryStream();
        await pipe.Reader.CopyToAsync(ms, token);
        var buffer = ms.ToArray();
        // The stream spans the whole buffer, and its format is the one the synthesizer supplied
        // through the bag.
        var wave = new RawSourceWaveStream(buffer, 0, buffer.Length, await waveFormat.GetValue());
        _logger.OnDebug()?.ZLogDebugWithPayload(new { _source, wave.Length, Caller = CallerInfo.Here() }, "Azure音声合成");

        return wave;
    }
}
