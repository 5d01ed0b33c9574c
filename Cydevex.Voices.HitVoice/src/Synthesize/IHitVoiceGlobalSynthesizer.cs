using Microsoft.Extensions.Primitives;
using Reactive.Bindings;
using Cydevex.Voices.HitVoice.Interop;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Tags;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// 音声合成操作インターフェイス
/// </summary>
public interface IHitVoiceGlobalSynthesizer
	{
	/// <summary>
	/// 現在の話者種別を取得する
	/// </summary>
	int Kind { get; }
	/// <summary>
	/// 現在の発話速度を取得する
	/// </summary>
	int Speed { get; }
	/// <summary>
	/// 現在の発話ピッチを取得する
	/// </summary>
	int Pitch { get; }
	/// <summary>
	/// 現在の発話ボリュームを取得する
	/// </summary>
	int Volume { get; }
	/// <summary>
	/// 現在の音声出力ファイル書式を取得する
	/// </summary>
	HitVoiceFormat Format { get; }
	/// <summary>
	/// 現在の発話音声感情を取得する
	/// </summary>
	HitVoiceEmotion Emotion { get; }
	/// <summary>
	/// 音声効果の設定を取得する
	/// </summary>
	HitVoiceEffect Effect { get; }
	/// <summary>
	/// 現在のイントネーション補正値を取得する
	/// </summary>
	int Intonation { get; }
	/// <summary>
	/// 無声化の禁止を設定する
	/// </summary>
	bool Unvoice { get; }
	/// <summary>
	/// 自動的な文末ポーズの挿入を指定する
	/// </summary>
	int EndPause { get; }
	/// <summary>
	/// 時刻の読み込みを指定する
	/// </summary>
	bool ReadTime { get; }
	/// <summary>
	/// 日付の読み込みを指定する
	/// </summary>
	bool ReadDate { get; }
	/// <summary>
	/// 電話番号の読み上げを指定する
	/// </summary>
	bool ReadTel { get; }
	/// <summary>
	/// 月日の読み上げを指定する
	/// </summary>
	bool ReadMDate { get; }
	/// <summary>
	/// 曜日の読み上げを指定する
	/// </summary>
	bool ReadDay { get; }
	/// <summary>
	/// アルファベットの読み上げを指定する
	/// </summary>
	HitVoiceReadAlpha ReadAlpha { get; }
	/// <summary>
	/// 数字を読み上げを指定する
	/// </summary>
	HitVoiceReadNum ReadNum { get; }
	/// <summary>
	/// 記号読み上げを指定する
	/// </summary>
	string ReadSign { get; }
	/// <summary>
	/// 自動的にポーズを挿入する文字を指定する
	/// </summary>
	HitVoiceDelimiters Delimiter { get; }
	/// <summary>
	/// 発音表記を内蔵フィルターで自動変換する設定を保持します。
	/// </summary>
	bool Filter { get; }
	/// <summary>
	/// 鼻濁音読みの有無を指定する。
	/// </summary>
	bool Nasal { get; }
	/// <summary>
	/// 特殊タグの解析を指示する
	/// </summary>
	int Command { get; }
	/// <summary>
	/// ルビ付き文章入力での優先読み取り種別を設定する
	/// </summary>
	int Furigana { get; }
	/// <summary>
	/// ルビ付き文章入力での優先読み取り種別を設定する
	/// </summary>
	int Furigana2 { get; }
	/// <summary>
	/// 文末ポーズの挿入量を設定する
	/// </summary>
	TimeSpan[] EndPauseParam { get; }
	/// <summary>
	/// タグ埋め込みによるポーズの挿入量を設定する
	/// </summary>
	TimeSpan[] CmdPauseParam { get; }
	/// <summary>
	/// 音声効果パラメーターを取得する
	/// </summary>
	(TimeSpan Time, int Level)[] EffectParam { get; }
	/// <summary>
	/// スレッド毎の音声合成操作インターフェイスを取得する
	/// </summary>
	IReadOnlyList<IHitVoiceThreadSynthesizer> ThreadContexts { get; }
	/// <summary>
	/// 指定した設定情報をすべての音声合成スレッドに反映して、グローバル設定にも反映する
	/// </summary>
	/// <param name="setting"></param>
	void ApplySetting(HitVoiceSetting setting);
	/// <summary>
	/// テキストを指定した設定情報で音声データに変換する
	/// </summary>
	/// <param name="stringSegment">変換するテキスト</param>
	/// <param name="setting">音声変換に使用する音声設定</param>
	/// <param name="writer">音声データの出力先バッファ</param>
	/// <param name="cancellationToken">キャンセル操作(各スレッドの音声変換を中断)トークン</param>
	/// <returns></returns>
	/// <remarks>
	/// テキストは音声合成に使用するタグを含む```Tag```モードを使用します。
	/// 詳しくはHitVoiceapi仕様書を取得してください。
	/// </remarks>
	Task Synthesis(StringSegment stringSegment, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken);
	/// <summary>
	/// 指定した記号を指定した設定情報へ変換する
	/// </summary>
	/// <param name="symbol">音声変換する記号</param>
	/// <param name="trimPause">ポーズを削除する音声記号を指定します(記号の文末や部分記号を削除するなど)</param>
	/// <param name="setting">音声変換に使用する音声設定</param>
	/// <param name="writer">音声データの出力先バッファ</param>
	/// <param name="cancellationToken">キャンセル操作(各スレッドの音声変換を中断)トークン</param>
	/// <remarks>
	/// あらかじて、記号列の根本と末のポーズを削除するか指定できます。
	/// ```Symbol```モードには```HitVoiceSymElementGroup.Pause```グループ文字列を追加して、
	/// ポーズ記号文字列を固定的に指定します。
	/// </remarks>
	Task SynthesisSymbol(StringSegment symbol, bool trimPause, HitVoiceSetting setting, IBufferWriter<byte> writer, CancellationToken cancellationToken);
	/// <summary>
	/// テキストから音声記号に変換する
	/// 音声合成のタグを解釈します。
	/// </summary>
	/// <param name="text">テキスト</param>
	/// <returns>音声記号テキスト</returns>
	string ConvertToSymbol(string text);
	/// <summary>
	/// テキストから音声記号に非同期で変換する
	/// 音声合成のタグを解釈します。
	/// </summary>
	/// <param name="text">テキスト</param>
	/// <returns>音声記号テキスト</returns>
	Task<string> ConvertToSymbolAsync(string text, CancellationToken cancellationToken);
	/// <summary>
	/// 記号に正書表記される語句があるか探して中断する
	/// </summary>
	/// <param name="text">チェックする記号</param>
	/// <returns></returns>
	bool CheckSymbol(string text);
	/// <summary>
	/// 辞書編集用の操作インターフェイスを取得する
	/// </summary>
	IHitVoiceDictionaryOperation OpenDictionary();
	/// <summary>
	/// 指定したユーザー辞書を辞書編集用の操作インターフェイスを使用して登録する。
	/// </summary>
	void UpdateDictionary(IReadOnlyList<HitVoice.Dictionary.HitVoiceEntry> entries);
	}
