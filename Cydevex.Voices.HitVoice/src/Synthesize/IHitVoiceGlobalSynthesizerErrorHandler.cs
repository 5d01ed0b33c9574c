using Cydevex.Voices.HitVoice.Interop;
using System.Runtime.CompilerServices;
namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// グローバル音声合成のエラーハンドラ
/// </summary>
public interface IHitVoiceGlobalSynthesizerErrorHandler
	{
	/// <summary>
	/// 音声合成終了を返します
	/// </summary>
	/// <param name="result"></param>
	/// <returns></returns>
	/// <remarks>
	/// 新規発見:
	/// ここで処理を終えるのは、
	/// Talk中にほかのTalkが割り込んでWaveEnd等でアボートされている場合があり
	/// そのとき、Talk・TalkEx呼出が失敗しているということを確認したため。
	/// </remarks>
	bool IsWaveEnd(HitVoiceResult result);
	/// <summary>
	/// オプション値取得の許可を返します。
	/// エラーではありません。
	/// </summary>
	/// <param name="result"></param>
	/// <returns></returns>
	/// <remarks>
	/// 新規発見:
	/// 現在発話ピッチを取得する際などに起こるので
	/// 探索しやすいように振り分けを用意します。
	/// </remarks>
	bool IsGetOptionError(HitVoiceResult result);
	/// <summary>
	/// 既定のエラーハンドラ
	/// </summary>
	/// <param name="result"></param>
	/// <param name="memberName"></param>
	/// <exception cref="HitVoiceException"></exception>
	void HandleError(HitVoiceResult result, [CallerMemberName] string? memberName = null);
	}
