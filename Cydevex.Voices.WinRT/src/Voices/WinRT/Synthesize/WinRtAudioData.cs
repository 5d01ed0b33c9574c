/*
 * Holds one utterance's prepared synthesis input and renders it to audio on request. GetWaveStream
 * reads the current engine and common voice options, merges them and applies this utterance's
 * setting diff. The synthesizer then writes the audio bytes into a sparse buffer and reports the
 * wave format through a lock bag. Once both are ready, they are wrapped together as a wave stream.
 * Tokens and OriginalTokens start as the same list.
 */
#region using

using System.Runtime.Serialization;
using DotNext.Buffers;
using DotNext.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NAudio.Wave;
using Cydevex.Extensions.Audio;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Threading;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.WinRT.Setting;
using ZLogger;

#endregion

namespace Cydevex.Voices.WinRT.Synthesize;

/// <summary>
/// WinRT合成エンジンデータ実装
/// </summary>
[Logging("StaticLogger", "_logger")]
// ReSharper disable once ClassNeverInstantiated.Global
internal sealed class WinRtAudioData : IAudioData
{
	/// <summary>
	/// Per-segment synthesis input, passed to the synthesizer unchanged on every GetWaveStream
	/// call.
	/// </summary>
	private readonly IReadOnlyList<WinRtSynthesizeSource> _source;
	private readonly IOptionsMonitor<WinRtSetting>        _setting;
	private readonly IOptionsMonitor<VoiceOption>         _commonOption;
	private readonly WinRtSettingDiff                     _updater;
	private readonly WinRtSynthesizer                     _synthesizer;

	/// <summary>
	/// Keeps the logger out of data-contract serialization.
	/// </summary>
	[IgnoreDataMember]
	private readonly ILogger<WinRtAudioData> _logger = LogManager.CreateLogger<WinRtAudioData>();

	[IgnoreDataMember]
	private static readonly ILogger StaticLogger = LogManager.CreateLogger("WinRtAudioData");

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="source">WinRT合成エンジンに渡すためのデータ</param>
	/// <param name="tokens">日付変換前の読み上げトークン</param>
	/// <param name="updater">読み上げ設定更新用データ</param>
	/// <param name="setting">音声合成設定</param>
	/// <param name="commonOption">テキスト音声合成共通オプション設定</param>
	/// <param name="synthesizer">WinRT合成エンジンの操作クラス</param>
	public WinRtAudioData(
		IReadOnlyList<WinRtSynthesizeSource> source,
		IReadOnlyList<ReadingToken> tokens,
		WinRtSettingDiff updater,
		IOptionsMonitor<WinRtSetting> setting,
		IOptionsMonitor<VoiceOption> commonOption,
		WinRtSynthesizer synthesizer)
	{
		_source = source;
		Tokens = tokens;
		// Both properties start as the same list instance, and only OriginalTokens can be
		// reassigned later.
		OriginalTokens = tokens;
		_setting = setting;
		_commonOption = commonOption;
		_updater = updater;
		_synthesizer = synthesizer;
	}

	/// <inheritdoc />
	public IReadOnlyList<ReadingToken> Tokens { get; }

	/// <inheritdoc />
	public IReadOnlyList<ReadingToken> OriginalTokens { get; set; }

	/// <inheritdoc />
	public async Task<WaveStream> GetWaveStream(CancellationToken token)
	{
		var writer = new SparseBufferWriter<byte>();
		var info = new LockBag<WaveFormat>();
		// Options are read from CurrentValue on each call, so a settings change affects the next
		// rendering of this same data.
		var current = _setting.CurrentValue;
		var common = _commonOption.CurrentValue;
		var merge = current.Apply(common);
		// The diff is applied last, on top of the already merged engine and common options.
		var setting = _updater.Apply(merge);
		await _synthesizer.Synthesize(_source, setting, writer, info, token);
		// The format is read only after synthesis finishes, because the stream needs both the
		// written bytes and the format.
		var format = await info.GetValue();
		var stream = new SparseBufferWriterWaveStream(writer, format);
		// The ?. skips the log call entirely when OnDebug() yields null.
		_logger.OnDebug()?.ZLogDebug($"WinRT音声合成", new { _source, L = stream.Length });
		return stream;
	}
}
