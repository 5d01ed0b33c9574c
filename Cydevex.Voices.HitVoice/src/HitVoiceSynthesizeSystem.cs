using System.Buffers;
using Microsoft.Extensions.Primitives;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice;

/// <summary>
/// <see cref="HitVoiceSynthesizer"/> から見た合成システム。話者は <see cref="HitVoiceVoiceProvider"/> から、
/// 合成は <see cref="IHitVoiceSynthesizeEngine"/> から得る。
/// </summary>
public sealed class HitVoiceSynthesizeSystem(IHitVoiceSynthesizeEngine engine, HitVoiceVoiceProvider voiceProvider)
{
    public HitVoiceInfo? GetVoice(int kind) => voiceProvider.GetVoice(kind);

    public HitVoiceInfo? GetVoice(string nameOrId) => voiceProvider.GetVoice(nameOrId);

    /// <summary>
    /// エンジンが読み込まれていれば、そのエンジン。
    /// </summary>
    public IHitVoiceSynthesizeEngine? GetSynthesizer() => engine.Available.Value ? engine : null;

    /// <summary>
    /// エンジンが読み込まれていて、話者番号の話者がいれば、そのエンジン。
    /// </summary>
    public IHitVoiceSynthesizeEngine? GetSynthesizer(int kind) => voiceProvider.GetVoice(kind) is not null ? GetSynthesizer() : null;
}

public static class HitVoiceSynthesizeEngineExtension
{
    /// <summary>
    /// テキストを合成し、音声データを書き込み先に書き出す。
    /// </summary>
    public static async Task Synthesis(this IHitVoiceSynthesizeEngine self, StringSegment text, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        writer.Write(await self.SynthesizeText(text.Value ?? "", setting, cancellationToken));
    }

    /// <summary>
    /// 発音記号列を合成し、音声データを書き込み先に書き出す。trimPause のときは発音記号列中のポーズを除く。
    /// </summary>
    public static async Task SynthesisSymbol(this IHitVoiceSynthesizeEngine self, StringSegment symbol, bool trimPause, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken)
    {
        var value = symbol.Value ?? "";
        if (trimPause) value = Symbol.HitVoiceSymbolHelper.TrimPause(value);
        writer.Write(await self.SynthesizeSymbol(value, setting, cancellationToken));
    }
}
