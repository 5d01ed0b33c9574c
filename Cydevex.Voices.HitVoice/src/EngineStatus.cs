using System.Diagnostics.CodeAnalysis;
using Cydevex.Extensions.Linq;

namespace Cydevex.Voices.HitVoice;

/// <summary>
/// HIT-VOICE 音声エンジンのステータスを表すレコードです。
/// </summary>
/// <param name="Required">音声エンジンが必要かどうかを示すフラグです。</param>
/// <param name="Initialized">音声エンジンが初期化済みであることを示すフラグです。</param>
/// <param name="DllPath">HIT-VOICE（ハイトボイス） 音声エンジンの DLL パスです。</param>
/// <param name="DataFolder">HIT-VOICE（ハイトボイス） 音声データフォルダです。</param>
/// <param name="VoiceInfos">音声話者情報です。</param>
/// <param name="Message">メッセージ文字列です。</param>
public sealed record EngineStatus(bool Required, [property: MemberNotNullWhen(true, "DllPath", "DataFolder", "VoiceInfos")] bool Initialized, string? DllPath, string? DataFolder, HitVoiceInfo[]? VoiceInfos, string Message) {
	/// <summary>
	/// <see cref="EngineStatus"/> クラスのインスタンスを初期化します。
	/// </summary>
	/// <param name="required">音声エンジンが必要かどうかを示すフラグです。</param>
	/// <param name="message">メッセージ文字列です。</param>
	public EngineStatus(bool required, string message) : this(required, false, null, null, null, message) { }

	/// <summary>
	/// 現在の <see cref="EngineStatus"/> インスタンスの文字列表現を返します。
	/// </summary>
	/// <returns>現在のインスタンスの文字列表現。</returns>
	public override string ToString()
		=> Initialized ? $"DllPath : {DllPath}\r\nDataFolder : {DataFolder}\r\nVoices : {VoiceInfos.Select(i => i.DisplayName).JoinString(", ")}" : "初期化されていません";
}
