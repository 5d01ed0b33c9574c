/*
 * Defines the contract for a speech synthesizer backed by a native library. It covers setup state,
 * thread limits, dictionary updates, converting text to symbols, and turning text or symbols into
 * byte arrays. Terminate ends its use.
 */
using System.Threading;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.PInvoke.Synthesize;

/// <summary>
/// HitVoice Synthesis DLL.
/// </summary>
public interface ISynthesizer
{
    string DllPath { get; }
    string DataFolder { get; }
    int ThreadCount { get; }
    int MaxStringLength { get; }
    /// <summary>
    /// Semaphores that callers can use to limit how many threads use the engine at the same time.
    /// </summary>
    SemaphoreSlim[] ThreadSemaphores { get; }
    bool Initialized { get; }
    HitVoiceInfo[] VoiceInfos { get; }
    void Terminate();
    string ConvertToSymbol(string text, CancellationToken cancellationToken);
    void UpdateDictionary(IEnumerable<HitVoiceEntry> requestEntries);
    /// <summary>
    /// Both synthesis methods take the same setting type and a cancellation token, so callers can
    /// stop a long request.
    /// </summary>
    byte[] SynthesizeText(string text, HitVoiceSetting setting, CancellationToken cancellationToken);
    byte[] SynthesizeSymbol(string symbol, HitVoiceSetting setting, CancellationToken cancellationToken);
    EngineStatus GetStatus();
}
