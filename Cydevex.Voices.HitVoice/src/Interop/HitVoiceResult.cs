using System.Runtime.InteropServices;
namespace Cydevex.Voices.HitVoice.Interop;

/// <summary>
/// 戻り値
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4, Pack = 1)]
public readonly struct HitVoiceResult
    {
    /// <summary>
    /// 戻り値
    /// </summary>
    [FieldOffset(0)] public readonly int result;
    }
