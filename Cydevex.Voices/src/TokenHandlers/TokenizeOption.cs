/*
 * Init-only flags for splitting reading ranges. Record equality compares all six flags, and a new
 * instance has every flag false.
 */
namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 読み上げ範囲の分割方法。Override が false の場合、ブロック・文末・文の区切りでは常に分割する
/// </summary>
public sealed record TokenizeOption
{
    public bool Override { get; init; }

    public bool Block { get; init; }

    public bool Newline { get; init; }

    public bool Eol { get; init; }

    public bool Break { get; init; }

    public bool Length { get; init; }
}
