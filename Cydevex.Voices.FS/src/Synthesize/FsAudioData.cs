/*
 * Produces the playable audio for one request. GetWaveStream merges the current FS and common
 * voice settings, applies the stored diff, and has the synthesizer write samples into a pipe. Once
 * synthesis ends, the whole output is copied into memory and wrapped as a 16-bit mono PCM stream
 * at 22050 Hz.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Voices.FS.Setting;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Voices.FS.Synthesize;

[Logging]
sealed partial class FsAudioData:IAudioData
{
    private readonly IReadOnlyList<FsVoiceSynthesizeSource> _source;
    private readonly FsVoiceSynthesizer _synthesizer;
    private readonly IOptionsMonitor<FsSetting> _setting;
    private readonly FsSettingDiff _updater;
    private readonly IOptionsMonitor<VoiceOption> _commonOption;

    public FsAudioData(IReadOnlyList<FsVoiceSynthesizeSource> source,
        IReadOnlyList<ReadingToken> tokens, FsSettingDiff updater,
        IOptionsMonitor<FsSetting> setting, IOptionsMonitor<VoiceOption> commonOption,FsVoiceSynthesizer synthesizer)
    {
        _source = source;
        Tokens = tokens;
        OriginalTokens = tokens;
        _synthesizer = synthesizer;
        _setting = setting;
        _updater = updater;
        _commonOption = commonOption;
    }

    public IReadOnlyList<ReadingToken> Tokens { get; }
    public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

    public async Task<WaveStream> GetWaveStream(CancellationToken token)
    {
        var pipe = new Pipe();
        FsSetting setting = _setting.CurrentValue;
        VoiceOption commonSetting = _commonOption.CurrentValue;
        FsSetting commonFsSetting = setting.Apply(commonSetting);
        // The common options are layered onto the FS setting first and the diff is applied last,
        // so the diff works on the already merged values.
        FsSetting diffedSetting = _updater.Apply(commonFsSetting);
        
        await _synthesizer.Synthesize(_source, diffedSetting, pipe.Writer, token);
        // Completing the writer marks the end of the data, so the copy below finishes instead of
        // waiting for more bytes.
        await pipe.Writer.CompleteAsync();
        var ms = new MemoryStream();
        await pipe.Reader.CopyToAsync(ms, token);
        byte[] data = ms.ToArray();
        // The format is fixed here and not read from the data: 22050 samples/s × 2 bytes gives
        // 44100 bytes per second, so 88200 bytes play for 2 seconds.
        RawSourceWaveStream r=
            new(data, 0, data.Length, new WaveFormat(22050, 16, 1));

        _logger?.OnDebug()?.ZLogDebugWithPayload(new { source = _source, length = r.Length, caller = CallerInfo.Here() }, "FS音声合成");

        return r;
    }
}
