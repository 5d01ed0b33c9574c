using System.IO.Pipelines;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Interop;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.Symbol;
using System.Threading;
namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// 音声合成操作インターフェイス
/// </summary>
/// <remarks>
/// こいつはスレッド内から音声合成したいときに操作する
/// </remarks>
public interface IHitVoiceThreadSynthesizer
	{
	/// <summary>
	/// 音声種別を取得する
	/// </summary>
	int KindEx { get; }
	/// <summary>
	/// 発話速度を取得する
	/// </summary>
	int SpeedEx { get; }
	/// <summary>
	/// 発話ピッチを取得する
	/// </summary>
	int PitchEx { get; }
	/// <summary>
	/// 発話ボリュームを取得する
	/// </summary>
	int VolumeEx { get; }
	/// <summary>
	/// 音声出力ファイル書式を取得する
	/// </summary>
	HitVoiceFormat FormatEx { get; }
	/// <summary>
	/// 発話音声感情を取得する
	/// </summary>
	HitVoiceEmotion EmotionEx { get; }
	/// <summary>
	/// 音声効果の設定を取得する
	/// </summary>
	HitVoiceEffect EffectEx { get; }
	/// <summary>
	/// イントネーション補正値を取得する
	/// </summary>
	int IntonationEx { get; }
	/// <summary>
	/// 無声化の禁止を設定する
	/// </summary>
	bool UnvoiceEx { get; }
	/// <summary>
	/// 自動的な文末ポーズの挿入を指定する
	/// </summary>
	int EndPauseEx { get; }
	/// <summary>
	/// 時刻の読み込みを指定する
	/// </summary>
	bool ReadTimeEx { get; }
	/// <summary>
	/// 日付の読み込みを指定する
	/// </summary>
	bool ReadDateEx { get; }
	/// <summary>
	/// 電話番号の読み上げを指定する
	/// </summary>
	bool ReadTelEx { get; }
	/// <summary>
	/// 月日の読み上げを指定する
	/// </summary>
	bool ReadMDateEx { get; }
	/// <summary>
	/// 曜日の読み上げを指定する
	/// </summary>
	bool ReadDayEx { get; }
	/// <summary>
	/// アルファベットの読み上げを指定する
	/// </summary>
	HitVoiceReadAlpha ReadAlphaEx { get; }
	/// <summary>
	/// 数字を読み上げを指定する
	/// </summary>
	HitVoiceReadNum ReadNumEx { get; }
	/// <summary>
	/// 記号読み上げを指定する
	/// </summary>
	string ReadSignEx { get; }
	/// <summary>
	/// 自動的にポーズを挿入する文字を指定する
	/// </summary>
	HitVoiceDelimiters DelimiterEx { get; }
	/// <summary>
	/// 発音表記を内蔵フィルターで自動変換する設定を保持します。
	/// </summary>
	bool FilterEx { get; }
	/// <summary>
	/// 鼻濁音読みの有無を指定する。
	/// </summary>
	bool NasalEx { get; }
	/// <summary>
	/// 特殊タグの解析を指示する
	/// </summary>
	int CommandEx { get; }
	/// <summary>
	/// ルビ付き文章入力での優先読み取り種別を設定する
	/// </summary>
	int FuriganaEx { get; }
	/// <summary>
	/// ルビ付き文章入力での優先読み取り種別を設定する
	/// </summary>
	int Furigana2Ex { get; }
	/// <summary>
	/// 音声再生中もしくは合成中を示す
	/// </summary>
	/// <returns></returns>
	bool IsBusy { get; }
	/// <summary>
	/// 指定した音声パラメーターをスレッド内の音声合成に適用する
	/// </summary>
	/// <param name="setting"></param>
	void ApplySetting(HitVoiceSetting setting);
	/// <summary>
	/// テキスト文字列をスレッド内の音声合成へ適用して再生する
	/// </summary>
	/// <param name="text">テキスト</param>
	/// <param name="token">キャンセル操作(スレッド内の音声変換を中断)トークン</param>
	/// <returns></returns>
	/// <remarks>
	/// 再生ボタンを押すイメージ。
	/// </remarks>
	Task Talk(string text, CancellationToken token);
	/// <summary>
	/// 音声記号をスレッド内の音声合成へ適用して再生する
	/// </summary>
	/// <param name="sym">音声記号テキスト</param>
	/// <param name="token">キャンセル操作(スレッド内の音声変換を中断)トークン</param>
	/// <returns></returns>
	/// <remarks>
	/// 再生ボタンを押すイメージ。
	/// </remarks>
	Task TalkSym(string sym, CancellationToken token);
	/// <summary>
	/// テキスト文字列をスレッド内の音声合成へ適用して、指定したファイルへ出力する
	/// </summary>
	/// <param name="text">テキスト</param>
	/// <param name="waveFile">出力ファイル</param>
	/// <param name="token">キャンセル操作(スレッド内の音声変換を中断)トークン</param>
	/// <returns></returns>
	Task WaveFile(string text, string waveFile, CancellationToken token);
	/// <summary>
	/// 音声記号をスレッド内の音声合成へ適用して、指定したファイルへ出力する
	/// </summary>
	/// <param name="sym">音声記号テキスト</param>
	/// <param name="waveFile">出力ファイル</param>
	/// <param name="token">キャンセル操作(スレッド内の音声変換を中断)トークン</param>
	/// <returns></returns>
	Task WaveFileSym(string sym, string waveFile, CancellationToken token);
	/// <summary>
	/// 音声合成のスレッドで再生中の音声を一時停止する
	/// </summary>
	void Pause();
	/// <summary>
	/// 音声合成のスレッドでポーズされていた再生を再開する
	/// </summary>
	void Continue();
	/// <summary>
	/// 音声合成のスレッドで再生中の音声を中断する
	/// </summary>
	void Next();
	/// <summary>
	/// テキストを音声合成バイナリへ変換し、```PipeWriter```へ書き込む
	/// </summary>
	/// <param name="textSegment">テキスト</param>
	/// <param name="writer">書き込む先</param>
	/// <param name="cancellationToken"></param>
	void WaveOut(string textSegment, PipeWriter writer, CancellationToken cancellationToken);
	/// <summary>
	/// 音声記号を音声合成バイナリへ変換し、```PipeWriter```へ書き込む
	/// </summary>
	/// <param name="symSegment">音声記号テキスト</param>
	/// <param name="writer">書き込む先</param>
	/// <param name="cancellationToken"></param>
	void WaveOutSym(string symSegment, PipeWriter writer, CancellationToken cancellationToken);
	/// <summary>
	/// 音声記号を標準形音声記号表記へ変換する
	/// </summary>
	/// <param name="sym">音声記号テキスト</param>
	/// <returns>変換した音声記号テキスト</returns>
	string MakeSym(string sym);
	/// <summary>
	/// 入力音声記号の形式を調べる
	/// </summary>
	/// <param name="sym">音声記号文字列</param>
	/// <returns>調査結果</returns>
	bool CheckSym(string sym);
	}
