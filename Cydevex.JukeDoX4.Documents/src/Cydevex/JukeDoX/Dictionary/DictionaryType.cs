/*
 * Dictionary kinds shown with display names and descriptions. There are seven distinct values,
 * from Mute at 0 to AzureIdentity at 6.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.JukeDoX.Dictionary;

/// <summary>
/// 辞書の種類。呼び出し側の名前の違いは同じ値の別名で表す
/// </summary>
public enum DictionaryType
{
    [EnumDisplayName("無音辞書"), EnumDescription("読み上げない語を登録します")] Mute,
    /// <summary>
    /// An alias takes its base's value, so MUTE, MuteDict and MuteDictionary all equal 0 and
    /// compare equal to Mute. Each alias repeats the base's attributes, so the same text is found
    /// whichever name is looked up.
    /// </summary>
    [EnumDisplayName("無音辞書"), EnumDescription("読み上げない語を登録します")] MUTE = Mute,
    [EnumDisplayName("無音辞書"), EnumDescription("読み上げない語を登録します")] MuteDict = Mute,
    [EnumDisplayName("無音辞書"), EnumDescription("読み上げない語を登録します")] MuteDictionary = Mute,
    /// <summary>
    /// Sapi comes after Mute's aliases but still gets 1. An implicit value follows the previous
    /// member's value, which is 0, not the member's position.
    /// </summary>
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] Sapi,
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] SAPI = Sapi,
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] SapiDict = Sapi,
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] SapiDictionary = Sapi,
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] Speech = Sapi,
    [EnumDisplayName("読み辞書"), EnumDescription("語の読みを登録します")] Dictionary = Sapi,
    /// <summary>
    /// This follows Sapi's aliases at 1, so it is 2. Inserting a new member above it would shift
    /// every later value.
    /// </summary>
    [EnumDisplayName("読み辞書の候補"), EnumDescription("語の読みの候補です")] SapiDictionaryCandidate,
    [EnumDisplayName("個人向け高品質日本語音声辞書"), EnumDescription("個人向け高品質日本語音声の語の読みを登録します")] FineSpeech,
    [EnumDisplayName("個人向け高品質日本語音声辞書"), EnumDescription("個人向け高品質日本語音声の語の読みを登録します")] User = FineSpeech,
    [EnumDisplayName("法人向け高品質日本語音声辞書"), EnumDescription("法人向け高品質日本語音声の語の読みを登録します")] HitVoice,
    [EnumDisplayName("法人向け高品質日本語音声辞書"), EnumDescription("法人向け高品質日本語音声の語の読みを登録します")] HitVoiceDict = HitVoice,
    [EnumDisplayName("法人向け高品質日本語音声辞書"), EnumDescription("法人向け高品質日本語音声の語の読みを登録します")] HitVoiceUserDictionary = HitVoice,
    [EnumDisplayName("法人向け高品質日本語音声詳細読み辞書"), EnumDescription("法人向け高品質日本語音声の語の発音記号を登録します")] VoiceSymbol,
    [EnumDisplayName("法人向け高品質日本語音声詳細読み辞書"), EnumDescription("法人向け高品質日本語音声の語の発音記号を登録します")] HitVoiceSymDict = VoiceSymbol,
    [EnumDisplayName("法人向け高品質日本語音声詳細読み辞書"), EnumDescription("法人向け高品質日本語音声の語の発音記号を登録します")] HitVoiceSymbolDictionary = VoiceSymbol,
    [EnumDisplayName("翻訳辞書"), EnumDescription("Azure翻訳で訳語を固定する語を登録します")] AzureIdentity,
}
