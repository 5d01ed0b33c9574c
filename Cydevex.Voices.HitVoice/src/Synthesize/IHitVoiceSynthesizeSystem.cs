using Reactive.Bindings;
using Cydevex.Extensions.IO;
using Cydevex.Voices.HitVoice.Setting;
using System.Collections.Generic;
namespace Cydevex.Voices.HitVoice.Synthesize;

/// <summary>
/// Loads and locates the native engine. Available, IsValidDll and IsValidVoiceDir are reactive, so
/// observers are told when Refresh or SearchFiles changes the DLL or voice directory.
/// GetSynthesizer(kind) can throw HitVoiceException because only eight voices can be in use at
/// once. FindDll and FindVoice return the first match of a recursive search under the base
/// directory. Check a path with ValidateDllPath or ValidateVoicePath before registering it.
/// </summary>
public interface IHitVoiceSynthesizeSystem
    {
    /// <summary>
    /// 音声合成のエンジン名(HitVoice)
    /// </summary>
    string EngineName { get; }
    /// <summary>
    /// 操作系が音声合成を使用可能ならば真
    /// </summary>
    IReadOnlyReactiveProperty<bool> Available { get; }
    /// <summary>
    /// Dll完全修飾名
    /// </summary>
    IReadOnlyReactiveProperty<FilePath> DllFile { get; }
    /// <summary>
    /// Dllディレクトリ
    /// </summary>
    IReadOnlyReactiveProperty<DirectoryPath> VoiceDirectory { get; }
    /// <summary>
    /// Dll接続れ成功で真を取る
    /// </summary>
    IReadOnlyReactiveProperty<bool> IsValidDll { get; }
    /// <summary>
    /// 使用可能ならば真
    /// </summary>
    IReadOnlyReactiveProperty<bool> IsValidVoiceDir { get; }
    /// <summary>
    /// 状態
    /// </summary>
    IReadOnlyReactiveProperty<string> Status { get; }
    /// <summary>
    /// 利用可能な音声一覧を取得する
    /// </summary>
    IReadOnlyReactiveProperty<IReadOnlyList<HitVoiceInfo>> Voices { get; }
    /// <summary>
    /// 状態を更新する
    /// </summary>
    void Refresh();
    /// <summary>
    /// dllファイルと音声ディレクトリを検索して、Dllとディレクトリを登録する
    /// </summary>
    void SearchFiles();
    /// <summary>
    /// 指定した基点ディレクトリ下のdllファイルと音声ディレクトリを検索して、Dllとディレクトリを登録する
    /// </summary>
    void SearchFiles(string baseDirectory);
    /// <summary>
    /// 既定の音声合成操作インターフェイスを取得する
    /// </summary>
    /// <returns></returns>
    IHitVoiceGlobalSynthesizer GetSynthesizer();
    /// <summary>
    /// 指定した声の使用を始めて音声合成操作インターフェイスを取得する
    /// </summary>
    /// <param name="kind">話者種別</param>
    /// <returns></returns>
    /// <remarks>
    /// 一度に操作可能な声は８つなので取得に失敗することがある、
    /// 失敗した場合は```HitVoiceException```例外を送出する。
    /// </remarks>
    IHitVoiceGlobalSynthesizer GetSynthesizer(int kind);
    /// <summary>
    /// 基点ディレクトリ下のdllファイルを再帰的に検索して、最初に見つけたフルパスを取得する
    /// </summary>
    /// <param name="baseDirectory"></param>
    /// <returns></returns>
    string FindDll(string? baseDirectory = null);
    /// <summary>
    /// 基点ディレクトリ下のVoicesフォルダを再帰的に検索して、最初に見つけたフルパスを取得する
    /// </summary>
    /// <param name="baseDirectory"></param>
    /// <returns></returns>
    string FindVoice(string? baseDirectory = null);
    /// <summary>
    /// Dllパスが使えるか判定する
    /// </summary>
    /// <param name="dll"></param>
    /// <returns></returns>
    bool ValidateDllPath(string dll);
    /// <summary>
    /// 音声フォルダパスが使えるか判定する
    /// </summary>
    /// <param name="voc"></param>
    /// <returns></returns>
    bool ValidateVoicePath(string voc);
    }
