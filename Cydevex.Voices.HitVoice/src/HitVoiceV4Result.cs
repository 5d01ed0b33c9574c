/*
 * Turns the integer codes returned by the version-4 speech library into control flow for callers
 * that hold this class as an IHitVoiceResult. Each code this version reports is a private constant
 * and is also exposed through a property, while codes with no version-4 counterpart report -1.
 * Each Throw method takes the value a native call returned: 0 returns quietly, each listed code
 * throws an Exception with a Japanese explanation, and any other value throws an Exception
 * carrying a short tag instead. The bool methods sort out codes that mean retry or completion, so
 * callers must ask them before the matching Throw method, which would otherwise throw for those
 * same codes.
 */
using System;

namespace Cydevex.Voices.HitVoice;

public sealed class HitVoiceV4Result : IHitVoiceResult
{
    /// <summary>
    /// These values are used as case labels in every switch below, so they must stay compile-time
    /// constants; changing one changes which branch each method takes for that code.
    /// </summary>
    const int ConstHverrNo = 0;
    const int ConstHverrParam = 101;
    const int ConstHverrDaxdat = 102;
    const int ConstHverrPcxdat = 103;
    const int ConstHverrDicusr = 104;
    const int ConstHverrToolong = 105;
    const int ConstHverrBuffull = 106;
    const int ConstHverrFileio = 107;
    const int ConstHverrMemory = 108;
    const int ConstHverrInvalsym = 109;
    const int ConstHverrNotbufsize = 201;
    const int ConstHverrNotinit = 202;
    const int ConstHverrNottext = 203;
    const int ConstHverrWavend = 204;
    const int ConstHverrBusy = 205;
    const int ConstHverrInithtts = 301;
    const int ConstHverrLaapi = 302;
    const int ConstHverrTtsapi = 303;
    const int ConstHverrGetopt = 304;
    const int ConstHverrSetopt = 305;
    const int ConstHverrUpdatedic = 306;
    const int ConstHverrDevopen = 401;
    const int ConstHverrDicnotopen = 501;
    const int ConstHverrReaddic = 502;
    const int ConstHverrWritedic = 503;
    const int ConstHverrHyoki = 504;
    const int ConstHverrYomi = 505;
    const int ConstHverrAccent = 506;
    const int ConstHverrMaxword = 507;
    const int ConstHverrExistword = 508;
    const int ConstHverrNotfound = 509;
    const int ConstHverrSystem = 90;

    /// <summary>
    /// The properties expose the same constants to code that knows only the interface, so a caller
    /// can compare a raw result against HverrBuffull or HverrWavend without knowing this class.
    /// </summary>
    public int HverrNo => ConstHverrNo;
    public int HverrParam => ConstHverrParam;
    public int HverrDaxdat => ConstHverrDaxdat;
    public int HverrPcxdat => ConstHverrPcxdat;
    public int HverrDicusr => ConstHverrDicusr;
    public int HverrToolong => ConstHverrToolong;
    public int HverrBuffull => ConstHverrBuffull;
    public int HverrFileio => ConstHverrFileio;
    public int HverrMemory => ConstHverrMemory;
    public int HverrInvalsym => ConstHverrInvalsym;
    public int HverrNotbufsize => ConstHverrNotbufsize;
    public int HverrNotinit => ConstHverrNotinit;
    public int HverrNottext => ConstHverrNottext;
    public int HverrWavend => ConstHverrWavend;
    public int HverrBusy => ConstHverrBusy;
    public int HverrInithtts => ConstHverrInithtts;
    public int HverrLaapi => ConstHverrLaapi;
    public int HverrTtsapi => ConstHverrTtsapi;
    public int HverrGetopt => ConstHverrGetopt;
    public int HverrSetopt => ConstHverrSetopt;
    public int HverrUpdatedic => ConstHverrUpdatedic;
    public int HverrDevopen => ConstHverrDevopen;
    public int HverrDicnotopen => ConstHverrDicnotopen;
    public int HverrReaddic => ConstHverrReaddic;
    public int HverrWritedic => ConstHverrWritedic;
    public int HverrHyoki => ConstHverrHyoki;
    public int HverrYomi => ConstHverrYomi;
    public int HverrAccent => ConstHverrAccent;
    public int HverrMaxword => ConstHverrMaxword;
    public int HverrExistword => ConstHverrExistword;
    public int HverrNotfound => ConstHverrNotfound;
    public int HverrSystem => ConstHverrSystem;

    // 存在しない
    public int HverrSohen => -1;
    /// <summary>
    /// Like HverrSohen, these return -1, which equals none of the constants above, so comparing a
    /// version-4 result with one of them never matches a listed code.
    /// </summary>
    public int HverrDicsys => -1;
    public int HverrDurdat => -1;
    public int HverrF0Dat => -1;
    public int HverrExtraSohen => -1;
    public int HverrSohenWave => -1;
    public int HverrConnDiff => -1;
    public int HverrSharedmemory => -1;
    public int HverrInitla => -1;
    public int HverrInittts => -1;

    /// <summary>
    /// Checks the work-buffer size query: 0 returns, 101 throws the out-of-range or null-pointer
    /// message, and any other value, for example 106, reaches the default branch.
    /// </summary>
    public void ThrowHVWorkBufSizeFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            // The fallback text is only a short tag, so a code missing from the cases loses its
            // specific explanation but still throws.
            default: throw new Exception("HVWorkBufSizeFailed");
        }
    }

    /// <summary>
    /// Only 0 returns; 101 and 301 get specific messages that both ask for the work-buffer size
    /// call to run first, and every other code throws the short tag.
    /// </summary>
    public void ThrowHVInitLibFailed(int result)
    {
        switch (result)
        {
            // 0 成功
            case ConstHverrNo:
                return;
            // 1 失敗
            case ConstHverrParam:
                throw new Exception("引数が不正です。NULLポインタが指定されています。HVERR_NOTBUFSIZE ： ワークバッファサイズ取得処理（HVWorkBufSize()）が実行されていません。ワークバッファサイズ取得処理実行後、本関数を呼び出してください。");
            case ConstHverrInithtts:
                throw new Exception("ワークバッファサイズ取得処理（HVWorkBufSize()、またはHVWorkBufSizeEx()）が実行されていません。ワークバッファサイズ取得処理実行後、本関数を呼び出してください。");
            default: throw new Exception("VInitLibFailed");
        }
    }

    /// <summary>
    /// True only for 106. ThrowHVMakeSymFailed throws for that same code, so a caller that wants to
    /// retry with a larger buffer has to ask this method first.
    /// </summary>
    public bool HVMakeSymNeedRetry(int result)
    {
        return result == ConstHverrBuffull;
    }

    /// <summary>
    /// Five failure codes have their own messages: 101 bad argument, 202 library not initialised,
    /// 105 symbol string longer than the maximum set in the work-buffer size call, 205 conversion
    /// still running, 106 output buffer too small.
    /// </summary>
    public void ThrowHVMakeSymFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrToolong:
                throw new Exception("発音記号列が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
            case ConstHverrBusy:
                throw new Exception("発音記号列変換処理を実行です。変換処理が完了してから本関数を呼び出してください。");
            case ConstHverrBuffull:
                throw new Exception("発音記号列格納バッファのサイズ不足です。");
            default: throw new Exception("MakeSymFailed");
        }
    }

    /// <summary>
    /// Opening the user dictionary distinguishes 101, 202 and 502, the last when the dictionary
    /// file cannot be read; 501 is not a case here, so it would reach the default branch.
    /// </summary>
    public void ThrowHVDicOpenFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrReaddic:
                throw new Exception("ユーザ辞書データファイルを読み込めません。ユーザ辞書データ格納フォルダにユーザ辞書データファイルがあることを確認してください。");
            default: throw new Exception("HVDicOpenFailed");
        }
    }

    /// <summary>
    /// Closing adds 501 for a dictionary that was never opened and 503 for a failed write of the
    /// dictionary file; every other nonzero code throws the short tag.
    /// </summary>
    public void ThrowHVDicCloseFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrDicnotopen:
                throw new Exception("ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrWritedic:
                throw new Exception("ユーザ辞書データファイルの書き込みに失敗しました。ユーザ辞書データ格納フォルダのユーザ辞書データファイルを確認してください。");
            default: throw new Exception("HVDicOpenFailed");
        }
    }

    /// <summary>
    /// 101 is not a case here, so an argument error reaches the default branch instead of the
    /// argument message; only 202 and 306 have their own text.
    /// </summary>
    public void ThrowHVUpdateUserDicFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrUpdatedic:
                throw new Exception("言語処理部の初期化でエラーが発生しました。ユーザ辞書データが不正、または読み込みに失敗している可能性があります。");
            default: throw new Exception("HVUpdateUserDicFailed");
        }
    }

    /// <summary>
    /// Word registration lists eight failure codes. For example, 508 means a word with the same
    /// notation is already registered, and the message tells the caller to delete it before
    /// registering again.
    /// </summary>
    public void ThrowHVDicRegWordExFailed(int result)
    {
        switch (result)
        {
            // 0 成功
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrDicnotopen:
                throw new Exception("ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrHyoki:
                throw new Exception("表記文字列が不正です。表記文字列を確認してください。");
            case ConstHverrYomi:
                throw new Exception("読み文字列が不正です。読み文字列を確認してください。");
            case ConstHverrMaxword:
                throw new Exception("登録単語数が最大値に達してるため、これ以上登録できません。");
            case ConstHverrExistword:
                throw new Exception("同じ表記文字列の単語が既に登録されています。上書きする場合は、一旦登録されている単語を削除してから、再登録してください。");
            case ConstHverrMemory:
                throw new Exception("単語登録処理中にメモリ不足が発生しました。");
            default: throw new Exception("HVDicRegWordExFailed");
        }
    }
    /// <summary>
    /// Same cases and messages as ThrowHVDicRegWordExFailed; editing one switch without the other
    /// leaves the two registration paths reporting differently.
    /// </summary>
    public void ThrowHvDicRegWordEx2Failed(int result)
    {
        switch (result)
        {
            // 0 成功
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrDicnotopen:
                throw new Exception("ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrHyoki:
                throw new Exception("表記文字列が不正です。表記文字列を確認してください。");
            case ConstHverrYomi:
                throw new Exception("読み文字列が不正です。読み文字列を確認してください。");
            case ConstHverrMaxword:
                throw new Exception("登録単語数が最大値に達してるため、これ以上登録できません。");
            case ConstHverrExistword:
                throw new Exception("同じ表記文字列の単語が既に登録されています。上書きする場合は、一旦登録されている単語を削除してから、再登録してください。");
            case ConstHverrMemory:
                throw new Exception("単語登録処理中にメモリ不足が発生しました。");
            default: throw new Exception("HVDicRegWordExFailed");
        }
    }

    /// <summary>
    /// Text preset rejects 101, 202 and 105, the last when the kanji-kana text exceeds the maximum
    /// size passed as the third argument of the work-buffer size call.
    /// </summary>
    public void ThrowHVTextPresetFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrToolong:
                throw new Exception("漢字かな混じり文が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
            default: throw new Exception("HVDicRegWordExFailed");
        }
    }

    /// <summary>
    /// Throws for 204, which HVWaveOutSucceed treats as completion, and for 203, 302, 303 and 106,
    /// which HVWaveOutNeedRetry flags, so a synthesis loop that calls only this method ends every
    /// finished text in an exception.
    /// </summary>
    public void ThrowHVWaveOutFailed(int result)
    {
        switch (result)
        {
            // 0 処理が正常終了（音声合成処理が完了していない場合）。
            case ConstHverrNo:
                return;
            //1…  処理に失敗（命令受付失敗）
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrNottext:
                throw new Exception("合成する漢字かな混じり文の設定処理（HVTextPreset()）が実行されていません。合成する漢字かな混じり文の設定処理を実行後、本関数を呼び出してください。");
            // 204 is raised after every waveform for the current text has been fetched; the
            // message says to call HVTextPreset to synthesise again.
            case ConstHverrWavend:
                throw new Exception("既に全ての合成波形を取得しています。別の文章（または同じ文章を再度）を合成する場合は、HVTextPreset()を実行してください。");
            case ConstHverrLaapi:
                throw new Exception("言語処理エラーが発生しました。この文章の合成処理を継続することはできません。別の文章を合成する場合は、HVTextPreset()を実行してください。");
            case ConstHverrTtsapi:
                throw new Exception("合成処理エラーが発生しました。この文章の合成処理を継続することはできません。別の文章を合成する場合は、HVTextPreset()を実行してください。");
            case ConstHverrBuffull:
                // 106 stops the current text: per the message, repeating it needs HVTextPreset
                // followed by HVWaveOut with a larger buffer.
                throw new Exception("合成波形格納バッファのサイズ不足です。この文章の合成処理を継続することはできません。同じ文章を合成する場合は、HVTextPreset()を実行後、バッファのサイズを大きくしてHVWaveOut()を実行してください。この文章の合成処理を中止し、別の文章を合成する場合は、HVTextPreset()を実行してください。");
            default: throw new Exception("HVDicRegWordExFailed");
        }
    }

    /// <summary>
    /// Returns true only for 204. A result of 0 returns false, because the existing comment on that
    /// case in ThrowHVWaveOutFailed says 0 means synthesis has not finished, so the caller keeps
    /// fetching.
    /// </summary>
    public bool HVWaveOutSucceed(int result)
    {
        bool isSucceed;
        if (result == ConstHverrWavend)
        {
            isSucceed = true;
        }
        else
        {
            isSucceed = false;
        }

        return isSucceed;
    }

    /// <summary>
    /// Returns true for the four codes after which, per the messages in ThrowHVWaveOutFailed, the
    /// current text cannot continue and HVTextPreset must run again: 203 no text set, 302 and 303
    /// processing errors, 106 buffer too small.
    /// </summary>
    public bool HVWaveOutNeedRetry(int result)
    {
        switch (result)
        {
            case ConstHverrNottext:
            case ConstHverrLaapi:
            case ConstHverrTtsapi:
            case ConstHverrBuffull:
                return true;
            // Any other code, 0 and 204 included, is not a retry case.
            default: return false;
        }
    }

    /// <summary>
    /// Symbol preset has the same three failures as text preset, with 105 meaning the symbol string
    /// is over the size set in the work-buffer size call.
    /// </summary>
    public void ThrowHVSymPresetFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrToolong:
                throw new Exception("発音記号列が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
            default: throw new Exception("HVDicRegWordExFailed");
        }
    }

    /// <summary>
    /// Voice-kind selection adds 102 and 103 for data files that cannot be opened. 305 returns
    /// without throwing, since the comment there says the engine was initialised because it had not
    /// been yet.
    /// </summary>
    public void ThrowHVSetKindExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrDaxdat:
                throw new Exception("音声合成データファイル（拡張子が「dax」のファイル）をオープンできません。");
            case ConstHverrPcxdat:
                throw new Exception("拡張素片データファイルをオープンできません。音声合成データファイル（拡張子が「pcx」のファイル）をオープンできません。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetKindExFailed");
        }
    }

    /// <summary>
    /// This switch is repeated by most of the setters after it: 0 and 305 return, 101 and 202 throw
    /// their messages, and every other code throws the short tag.
    /// </summary>
    public void ThrowHVSetSpeedExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }
    /// <summary>
    /// Pitch setting: a result of 202 throws the message asking for HVInitLib to run first, while
    /// 305 returns as a success.
    /// </summary>
    public void ThrowHVSetPitchExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }
    /// <summary>
    /// Volume setting follows the same switch; for example 101 throws the out-of-range message and
    /// 107 falls to the default branch.
    /// </summary>
    public void ThrowHVSetVolumeExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }
    /// <summary>
    /// Output-format setting; 305 counts as success here as well.
    /// </summary>
    public void ThrowHVSetFormatExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }
    /// <summary>
    /// Emotion setting; only 101 and 202 have their own messages.
    /// </summary>
    public void ThrowHVSetEmotionExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Effect setting; 0 and 305 return, anything else throws.
    /// </summary>
    public void ThrowHVSetEffectExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Intonation setting uses the same switch as the speed checker.
    /// </summary>
    public void ThrowHVSetIntonationExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Same switch; a value such as 102 is not a case and throws the short tag.
    /// </summary>
    public void ThrowHVSetUnvoiceExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Pause-at-end setting; 305 returns without an exception.
    /// </summary>
    public void ThrowHVSetEndPauseExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Time-reading setting; 101 and 202 throw, 0 and 305 return.
    /// </summary>
    public void ThrowHVSetReadTimeExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Date-reading setting follows the same switch.
    /// </summary>
    public void ThrowHVSetReadDateExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Telephone-number reading setting follows the same switch.
    /// </summary>
    public void ThrowHVSetReadTelExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Same switch as the other reading settings.
    /// </summary>
    public void ThrowHVSetReadMDateExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Day reading setting; unknown codes throw the short tag.
    /// </summary>
    public void ThrowHVSetReadDayExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Alphabet-reading setting; 305 is treated as success.
    /// </summary>
    public void ThrowHVSetReadAlphaExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Number-reading setting follows the same switch.
    /// </summary>
    public void ThrowHVSetReadNumExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Sign-reading setting; 0 and 305 return, 101 and 202 throw their messages.
    /// </summary>
    public void ThrowHVSetReadSignFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Delimiter setting throws in the same way as the Throw methods around it; 0 and 305 return.
    /// </summary>
    public void HVSetDelimiterFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Unlike its neighbours, 305 is not a case here, so a filter call that reports 305 reaches the
    /// default branch and throws.
    /// </summary>
    public void ThrowHVSetFilterExFailed(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            default: throw new Exception("SetSpeedExFailed");
        }
    }

    /// <summary>
    /// Nasal setting accepts 0 and 305; 101 and 202 have messages and anything else throws the
    /// short tag.
    /// </summary>
    public void ThrowHVSetNasalEx(int result)
    {
        switch (result)
        {
            //0 成功。
            case ConstHverrNo:
                return;
            // 1 失敗。	
            case ConstHverrParam:
                throw new Exception("引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception("初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            // 音声合成エンジンが初期化されていなかったため、音声合成エンジンの初期化をしました。
            case ConstHverrSetopt:
                return;
            default: throw new Exception("SetSpeedExFailed");
        }
    }
}
