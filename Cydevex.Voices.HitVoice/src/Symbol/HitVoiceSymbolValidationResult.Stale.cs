using Cydevex.Extensions.EnumeratedType;
namespace Cydevex.Voices.HitVoice.Symbol;

/// <summary>
/// バリデーション結果
/// </summary>
public enum HitVoiceSymbolValidationResult
{
    /// <summary>
    /// 不正な文字
    /// </summary>
    InvalidChar = 0
}
