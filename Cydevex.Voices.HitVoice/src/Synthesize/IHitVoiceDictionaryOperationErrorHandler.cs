using Cydevex.Voices.HitVoice.Interop;
using System.Runtime.CompilerServices;
namespace Cydevex.Voices.HitVoice.Synthesize;
/// <summary>
/// Lets callers tell expected dictionary results, such as a word that already exists or a word that
/// is not found, apart from real errors before HandleError raises HitVoiceException. memberName is
/// filled by the compiler with the caller's name.
/// </summary>
public interface IHitVoiceDictionaryOperationErrorHandler
{
	/// <summary>
	/// 既定のエラーハンドラ
	/// </summary>
	/// <param name="result"></param>
	/// <param name="memberName"></param>
	/// <exception cref="HitVoiceException"></exception>
	void HandleError(HitVoiceResult result, [CallerMemberName] string? memberName = null);
	/// <summary>
	/// RegWordで同じ読みを持つ語句が存在するとき
	/// </summary>
	/// <param name="result"></param>
	/// <returns></returns>
	bool IsExistWord(HitVoiceResult result);
	/// <summary>
	/// RegListで語句の登録が行われていない場合
	/// </summary>
	/// <param name="result"></param>
	/// <returns></returns>
	bool IsNotFound(HitVoiceResult result);
}
