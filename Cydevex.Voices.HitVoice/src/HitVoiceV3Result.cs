/*
 * Turns integer status codes from the HitVoice calls into either a normal return or a
 * System.Exception, choosing a separate code-to-message mapping for each call. The properties give
 * the numeric codes to callers through IHitVoiceResult, so calling code can compare a returned
 * code against a named value. Each Throw method reads one code: it returns on 0 and throws a
 * Japanese message for the codes it knows for that call. Any other code gets a short English
 * fallback message. HVMakeSymNeedRetry, HVWaveOutSucceed and HVWaveOutNeedRetry report without
 * throwing, so a caller can branch on a code before handing it to the matching Throw method. The
 * messages set a call order: HVWorkBufSize comes before HVInitLib, HVInitLib before the presets
 * and setters, and HVTextPreset before HVWaveOut.
 */
using System;

namespace Cydevex.Voices.HitVoice;

/// <summary>
/// Holds no instance state; every member reads only constants, so one instance gives the same
/// answers however many callers share it.
/// </summary>
public sealed class HitVoiceV3Result : IHitVoiceResult
{
    /// <summary>
    /// Zero is the success code. Every Throw method below leaves without throwing when it gets this
    /// value.
    /// </summary>
    private const int ConstHverrNo = 0x00000000;
    /// <summary>
    /// Decimal 101, the argument-error code. Most Throw methods map it to an "invalid argument"
    /// message; ThrowHVUpdateUserDicFailed has no case for it and sends it to its fallback.
    /// </summary>
    private const int ConstHverrParam = 0x00000065; //101
    /// <summary>
    /// Codes 102–104 and 112–115 name data sets. ThrowHVWorkBufSizeFailed reports them as data
    /// missing from the folder. ThrowHVInitLibFailed and ThrowHVSetKindExFailed report the same
    /// codes as files that cannot be opened.
    /// </summary>
    private const int ConstHverrSohen = 0x00000066; //102
    private const int ConstHverrDicsys = 0x00000067; //103
    private const int ConstHverrDicusr = 0x00000068; //104
    private const int ConstHverrToolong = 0x0000006B; //107
    /// <summary>
    /// Decimal 108 has three roles here: HVMakeSymNeedRetry and HVWaveOutNeedRetry return true for
    /// it, and the MakeSym and WaveOut Throw methods throw a buffer-size message for it.
    /// </summary>
    private const int ConstHverrBuffull = 0x0000006C; //108
    private const int ConstHverrFileio = 0x0000006D; //109
    private const int ConstHverrMemory = 0x0000006E; //110
    private const int ConstHverrInvalsym = 0x0000006F; //111
    private const int ConstHverrDurdat = 0x00000070; //112
    private const int ConstHverrF0Dat = 0x00000071; //113
    private const int ConstHverrExtraSohen = 0x00000072; //114
    private const int ConstHverrSohenWave = 0x00000073; //115
    private const int ConstHverrConnDiff = 0x00000074; //116
    private const int ConstHverrSharedmemory = 0x00000075; //117
    /// <summary>
    /// The 2xx codes report a call made in the wrong state. Examples are 201 (buffer size not yet
    /// queried), 202 (library not initialised) and 203 (no text preset).
    /// </summary>
    private const int ConstHverrNotbufsize = 0x000000C9; //201
    private const int ConstHverrNotinit = 0x000000CA; //202
    private const int ConstHverrNottext = 0x000000CB; //203
    /// <summary>
    /// Decimal 204 is the only code for which HVWaveOutSucceed returns true.
    /// </summary>
    private const int ConstHverrWavend = 0x000000CC; //204
    private const int ConstHverrBusy = 0x000000CD; //205
    /// <summary>
    /// The 3xx codes report initialisation and processing failures. Decimal 306 is treated like
    /// success by ThrowHVSetKindExFailed and by all the setter methods that follow it.
    /// </summary>
    private const int ConstHverrInitla = 0x0000012D; //301
    private const int ConstHverrInittts = 0x0000012E; //302
    private const int ConstHverrLaapi = 0x0000012F; //303
    private const int ConstHverrTtsapi = 0x00000130; //304
    private const int ConstHverrGetopt = 0x00000131; //305
    private const int ConstHverrSetopt = 0x00000132; //306
    private const int ConstHverrDevopen = 0x00000191; //401
    /// <summary>
    /// The 5xx codes appear only in the dictionary methods: DicOpen, DicClose and the two
    /// DicRegWordEx variants.
    /// </summary>
    private const int ConstHverrDicnotopen = 0x000001F5; //501
    private const int ConstHverrReaddic = 0x000001F6; //502
    private const int ConstHverrWritedic = 0x000001F7; //503
    private const int ConstHverrHyoki = 0x000001F8; //504
    private const int ConstHverrYomi = 0x000001F9; //505
    private const int ConstHverrAccent = 0x000001FA; //506
    private const int ConstHverrMaxword = 0x000001FB; //507
    private const int ConstHverrExistword = 0x000001FC; //508
    private const int ConstHverrNotfound = 0x000001FD; //509
    /// <summary>
    /// Decimal 90 is listed last even though it is the smallest value. No switch in this class has
    /// a case for it, so passing it to any Throw method reaches that method's fallback throw.
    /// </summary>
    private const int ConstHverrSystem = 0x0000005A; //90

    /// <summary>
    /// Each property returns its matching constant, so the numbers stay private to this class and
    /// callers use the names from the interface.
    /// </summary>
    public int HverrNo
    {
        get { return ConstHverrNo; }
    }

    public int HverrParam
    {
        get { return ConstHverrParam; }
    }

    public int HverrSohen
    {
        get { return ConstHverrSohen; }
    }

    public int HverrDicsys
    {
        get { return ConstHverrDicsys; }
    }

    public int HverrDicusr
    {
        get { return ConstHverrDicusr; }
    }

    public int HverrToolong
    {
        get { return ConstHverrToolong; }
    }

    public int HverrBuffull
    {
        get { return ConstHverrBuffull; }
    }

    public int HverrFileio
    {
        get { return ConstHverrFileio; }
    }

    public int HverrMemory
    {
        get { return ConstHverrMemory; }
    }

    public int HverrInvalsym
    {
        get { return ConstHverrInvalsym; }
    }

    public int HverrDurdat
    {
        get { return ConstHverrDurdat; }
    }

    public int HverrF0Dat
    {
        get { return ConstHverrF0Dat; }
    }

    public int HverrExtraSohen
    {
        get { return ConstHverrExtraSohen; }
    }

    public int HverrSohenWave
    {
        get { return ConstHverrSohenWave; }
    }

    public int HverrConnDiff
    {
        get { return ConstHverrConnDiff; }
    }

    public int HverrSharedmemory
    {
        get { return ConstHverrSharedmemory; }
    }

    /// <summary>
    /// These one-line properties behave the same as the expanded ones above; only the layout
    /// differs.
    /// </summary>
    public int HverrNotbufsize { get { return ConstHverrNotbufsize; } }
    public int HverrNotinit { get { return ConstHverrNotinit; } }
    public int HverrNottext { get { return ConstHverrNottext; } }
    public int HverrWavend { get { return ConstHverrWavend; } }
    public int HverrBusy { get { return ConstHverrBusy; } }
    public int HverrInitla { get { return ConstHverrInitla; } }
    public int HverrInittts { get { return ConstHverrInittts; } }
    public int HverrLaapi { get { return ConstHverrLaapi; } }
    public int HverrTtsapi { get { return ConstHverrTtsapi; } }
    public int HverrGetopt { get { return ConstHverrGetopt; } }
    public int HverrSetopt { get { return ConstHverrSetopt; } }
    public int HverrDevopen { get { return ConstHverrDevopen; } }
    public int HverrDicnotopen { get { return ConstHverrDicnotopen; } }
    public int HverrReaddic { get { return ConstHverrReaddic; } }
    public int HverrWritedic { get { return ConstHverrWritedic; } }
    public int HverrHyoki { get { return ConstHverrHyoki; } }
    public int HverrYomi { get { return ConstHverrYomi; } }
    public int HverrAccent { get { return ConstHverrAccent; } }
    public int HverrMaxword { get { return ConstHverrMaxword; } }
    public int HverrExistword { get { return ConstHverrExistword; } }
    public int HverrNotfound { get { return ConstHverrNotfound; } }
    public int HverrSystem { get { return ConstHverrSystem; } }

    /// <summary>
    /// HverrInithtts returns -1, a value that matches no constant or switch case here. Passing -1
    /// to any Throw method therefore ends in that method's fallback throw.
    /// </summary>
    public int HverrInithtts
    {
        get { return -1; }
    }

    /// <summary>
    /// Returns -1, which takes the same fallback path as HverrInithtts.
    /// </summary>
    public int HverrUpdatedic
    {
        get { return -1; }
    }

    /// <summary>
    /// Returns -1, which takes the same fallback path as HverrInithtts.
    /// </summary>
    public int HverrDaxdat
    {
        get { return -1; }
    }

    /// <summary>
    /// Returns -1, which takes the same fallback path as HverrInithtts.
    /// </summary>
    public int HverrPcxdat
    {
        get { return -1; }
    }
    
    /// <summary>
    /// Checks the result of the buffer-size query. Its messages refer to the data folder passed as
    /// that function's first argument and name each data set that is missing from it. Any code
    /// without a case, for example 202, throws "HVWorkBufSizeFailed".
    /// </summary>
    public void ThrowHVWorkBufSizeFailed(int result)
    {
        switch (result)
        {
            // Here success uses break rather than return. Nothing follows the switch, so the
            // method simply ends.
            case ConstHverrNo:
                break;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrSohen:
                throw new Exception($"データファイル格納フォルダ（本関数の第１引数で指定したフォルダ）に素片データが格納されていません。");
            case ConstHverrExtraSohen:
                throw new Exception($"データファイル格納フォルダに拡張素片データが格納されていません。");
            case ConstHverrSohenWave:
                throw new Exception($"データファイル格納フォルダに素片波形データが格納されていません。");
            case ConstHverrConnDiff:
                throw new Exception($"データファイル格納フォルダに接続距離データが格納されていません。");
            case ConstHverrDurdat:
                throw new Exception($"データファイル格納フォルダに継続時間長データが格納されていません。");
            case ConstHverrF0Dat:
                throw new Exception($"データファイル格納フォルダに基本周波数データが格納されていません。");
            case ConstHverrDicsys:
                throw new Exception($"データファイル格納フォルダに基本辞書データが格納されていません。");
            case ConstHverrDicusr:
                throw new Exception($"データファイル格納フォルダにユーザ辞書データが格納されていません。");
            // The default branch is this method's fallback. The other Throw methods get the same
            // effect from a throw placed after the switch.
            default:
                throw new Exception($"HVWorkBufSizeFailed");
        }
    }

    /// <summary>
    /// Checks the result of library initialisation. Code 201 means the buffer-size query was not
    /// run first. The data-set codes mean a file could not be opened. A known code throws inside
    /// the switch; success returns; anything else falls through to the last line.
    /// </summary>
    public void ThrowHVInitLibFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrNotbufsize:
                throw new Exception(
                    $"ワークバッファサイズ取得処理（HVWorkBufSize()、またはHVWorkBufSizeEx()）が実行されていません。ワークバッファサイズ取得処理実行後、本関数を呼び出してください。");
            case ConstHverrSohen:
                throw new Exception($"素片データファイルをオープンできません。");
            case ConstHverrExtraSohen:
                throw new Exception($"拡張素片データファイルをオープンできません。");
            case ConstHverrSohenWave:
                throw new Exception($"素片波形データファイルをオープンできません。");
            case ConstHverrConnDiff:
                throw new Exception($"接続距離データファイルをオープンできません。");
            case ConstHverrDurdat:
                throw new Exception($"継続時間長データファイルをオープンできません。");
            case ConstHverrF0Dat:
                throw new Exception($"基本周波数データファイルをオープンできません。");
            case ConstHverrDicsys:
                throw new Exception($"基本辞書データファイルをオープンできません。");
            case ConstHverrDicusr:
                throw new Exception($"ユーザ辞書データファイルをオープンできません。");
            // Code 301 points the message at the dictionary data, and code 302 points it at the
            // speech-unit data files. Both mean part of initialisation failed.
            case ConstHverrInitla:
                throw new Exception(
                    $"言語処理部の初期化でエラーが発生しました。基本辞書データ、ユーザ辞書データのいずれかが不正、または読み込みに失敗している可能性があります。");
            case ConstHverrInittts:
                throw new Exception(
                    $"合成処理部の初期化でエラーが発生しました。素片データファイル群のいずれかが不正、または読み込みに失敗している可能性があります。");
        }

        // Reached only when the switch matched nothing. For example, a result of 401 passes every
        // case and throws here.
        throw new Exception($"VInitLibFailed");
    }

    /// <summary>
    /// Returns true only for 108, the buffer-full code, so the caller can retry with a larger
    /// buffer. Call this before ThrowHVMakeSymFailed, because that method throws for the same 108.
    /// </summary>
    public bool HVMakeSymNeedRetry(int result)
    {
        return result == ConstHverrBuffull;
    }

    /// <summary>
    /// Checks the result of the phonetic-symbol conversion. Code 107 means the output exceeds the
    /// maximum size given as the third argument of HVWorkBufSize. Code 205 means a conversion is
    /// already running.
    /// </summary>
    public void ThrowHVMakeSymFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrToolong:
                throw new Exception($"発音記号列が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
            case ConstHverrNotinit:
                throw new Exception(
                    $"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrBusy:
                throw new Exception($"発音記号列変換処理を実行です。変換処理が完了してから本関数を呼び出してください。");
            case ConstHverrBuffull:
                throw new Exception($"発音記号列格納バッファのサイズ不足です。");
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
        }

        throw new Exception($"MakeSymFailed");
    }

    /// <summary>
    /// Checks the result of opening the user dictionary. Only 101 and 502 (user dictionary file
    /// unreadable) have their own messages; every other non-zero code takes the fallback.
    /// </summary>
    public void ThrowHVDicOpenFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrReaddic:
                throw new Exception(
                    $"ユーザ辞書データファイルを読み込めません。ユーザ辞書データ格納フォルダにユーザ辞書データファイルがあることを確認してください。");
        }

        throw new Exception($"HVDicOpenFailed");
    }

    /// <summary>
    /// Checks the result of closing the user dictionary. Code 501 means the dictionary was never
    /// opened, and code 503 means writing the file back failed.
    /// </summary>
    public void ThrowHVDicCloseFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値、またはNULLポインタが指定されています。");
            case ConstHverrDicnotopen:
                throw new Exception(
                    $"ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrWritedic:
                throw new Exception(
                    $"ユーザ辞書データファイルの書き込みに失敗しました。ユーザ辞書データ格納フォルダのユーザ辞書データファイルを確認してください。");
        }

        throw new Exception($"HVDicOpenFailed");
    }

    /// <summary>
    /// Checks the result of a user dictionary update. It covers 202, 103, 104, 110 (memory shortage
    /// while reading) and 301. A 101 result has no case here and throws the fallback message.
    /// </summary>
    public void ThrowHVUpdateUserDicFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrNotinit:
                throw new Exception(
                    $"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrDicsys:
                throw new Exception($"基本辞書データファイルをオープンできません。");
            case ConstHverrDicusr:
                throw new Exception($"ユーザ辞書データファイルをオープンできません。");
            case ConstHverrMemory:
                throw new Exception($"ユーザ辞書データファイルを読み込み時、メモリ不足が発生しました。");
            case ConstHverrInitla:
                throw new Exception(
                    $"言語処理部の初期化でエラーが発生しました。基本辞書データ、ユーザ辞書データのいずれかが不正、または読み込みに失敗している可能性があります。");
        }

        throw new Exception($"HVUpdateUserDicFailed");
    }
    
    /// <summary>
    /// Checks the result of registering a word. Codes 504 and 505 reject the written form and the
    /// reading. Code 507 means the word limit is reached. Code 508 means the written form is
    /// already registered, and the message says to delete the old word before registering again.
    /// </summary>
    public void ThrowHVDicRegWordExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrDicnotopen:
                throw new Exception($"ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrHyoki:
                throw new Exception($"表記文字列が不正です。表記文字列を確認してください。");
            case ConstHverrYomi:
                throw new Exception($"読み文字列が不正です。読み文字列を確認してください。");
            case ConstHverrMaxword:
                throw new Exception($"登録単語数が最大値に達してるため、これ以上登録できません。");
            case ConstHverrExistword:
                throw new Exception($"同じ表記文字列の単語が既に登録されています。上書きする場合は、一旦登録されている単語を削除してから、再登録してください。");
            case ConstHverrMemory:
                throw new Exception($"単語登録処理中にメモリ不足が発生しました。");
            // This case throws the same text as the line after the switch, so the result is the
            // same either way.
            case 511:
                throw new Exception($"HVDicRegWordExFailed");
        }

        throw new Exception($"HVDicRegWordExFailed");
    }

    /// <summary>
    /// Uses the same mapping and messages as ThrowHVDicRegWordExFailed. A change to one method's
    /// cases needs the same change in the other to keep them in step.
    /// </summary>
    public void ThrowHvDicRegWordEx2Failed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrDicnotopen:
                throw new Exception($"ユーザ辞書データがオープンされていません。ユーザ辞書データをオープン後、本関数を呼び出してください。");
            case ConstHverrHyoki:
                throw new Exception($"表記文字列が不正です。表記文字列を確認してください。");
            case ConstHverrYomi:
                throw new Exception($"読み文字列が不正です。読み文字列を確認してください。");
            case ConstHverrMaxword:
                throw new Exception($"登録単語数が最大値に達してるため、これ以上登録できません。");
            case ConstHverrExistword:
                throw new Exception($"同じ表記文字列の単語が既に登録されています。上書きする場合は、一旦登録されている単語を削除してから、再登録してください。");
            case ConstHverrMemory:
                throw new Exception($"単語登録処理中にメモリ不足が発生しました。");
            case 511:
                throw new Exception($"HVDicRegWordExFailed");
        }

        throw new Exception($"HVDicRegWordExFailed");
    }

    /// <summary>
    /// Checks the result of setting the kanji-kana text to synthesise. Code 107 means the text
    /// exceeds the maximum size given as the third argument of HVWorkBufSize. Only 101, 202 and 107
    /// have messages.
    /// </summary>
    public void ThrowHVTextPresetFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrToolong:
                throw new Exception($"漢字かな混じり文が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
        }
        throw new Exception($"HVDicRegWordExFailed");
    }

    /// <summary>
    /// Checks the result of fetching synthesised waveform. It throws for 204 (all waveform already
    /// fetched) as well as for real errors. Callers should test HVWaveOutSucceed and
    /// HVWaveOutNeedRetry before calling this, or the normal end of output is reported as an
    /// exception.
    /// </summary>
    public void ThrowHVWaveOutFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrNottext:
                throw new Exception($"合成する漢字かな混じり文の設定処理（HVTextPreset()）が実行されていません。合成する漢字かな混じり文の設定処理を実行後、本関数を呼び出してください。");
            case ConstHverrWavend:
                throw new Exception($"既に全ての合成波形を取得しています。別の文章（または同じ文章を再度）を合成する場合は、HVTextPreset()を実行してください。");
            case ConstHverrLaapi:
                throw new Exception($"言語処理エラーが発生しました。この文章の合成処理を継続することはできません。別の文章を合成する場合は、HVTextPreset()を実行してください。");
            case ConstHverrTtsapi:
                throw new Exception($"合成処理エラーが発生しました。この文章の合成処理を継続することはできません。別の文章を合成する場合は、HVTextPreset()を実行してください。");
            // Per its message, a buffer-size failure ends the current sentence. Synthesising it
            // again needs HVTextPreset first and then HVWaveOut with a larger buffer.
            case ConstHverrBuffull:
                throw new Exception($"合成波形格納バッファのサイズ不足です。この文章の合成処理を継続することはできません。同じ文章を合成する場合は、HVTextPreset()を実行後、バッファのサイズを大きくしてHVWaveOut()を実行してください。この文章の合成処理を中止し、別の文章を合成する場合は、HVTextPreset()を実行してください。");
        }
        throw new Exception($"HVDicRegWordExFailed");
    }

    /// <summary>
    /// Returns true only for 204, the end-of-waveform code. A 0 result gives false: for HVWaveOut,
    /// 0 means more waveform may remain, and only 204 marks completion.
    /// </summary>
    public bool HVWaveOutSucceed(int result)
    {
        return result == ConstHverrWavend;
    }

    /// <summary>
    /// Returns true for 203, 303, 304 and 108. These are exactly the WaveOut codes whose messages
    /// say HVTextPreset must be run again. For example, 202 (not initialised) and 101 give false
    /// and should instead go to ThrowHVWaveOutFailed.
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
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks the result of presetting a phonetic-symbol string. It has the same three cases as
    /// ThrowHVTextPresetFailed, with a message about the symbol string exceeding the size set by
    /// HVWorkBufSize.
    /// </summary>
    public void ThrowHVSymPresetFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrToolong:
                throw new Exception($"発音記号列が最大サイズ（HVWorkBufSize()の第３引数で指定した値）を超えています。");
        }
        throw new Exception($"HVDicRegWordExFailed");
    }

    /// <summary>
    /// Checks the result of selecting a voice kind. It reuses the data-file codes as open failures
    /// and accepts both 0 and 306 without throwing.
    /// </summary>
    public void ThrowHVSetKindExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSohen:
                throw new Exception($"素片データファイルをオープンできません。");
            case ConstHverrExtraSohen:
                throw new Exception($"拡張素片データファイルをオープンできません。");
            case ConstHverrSohenWave:
                throw new Exception($"素片波形データファイルをオープンできません。");
            case ConstHverrConnDiff:
                throw new Exception($"接続距離データファイルをオープンできません。");
            case ConstHverrDurdat:
                throw new Exception($"継続時間長データファイルをオープンできません。");
            case ConstHverrF0Dat:
                throw new Exception($"基本周波数データファイルをオープンできません。");
            // Code 306 returns the same way 0 does, so a 306 result from this call is never raised
            // as an exception.
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetKindExFailed");
    }

    /// <summary>
    /// Sets the pattern shared by every setter method below: 0 and 306 return, 101 and 202 throw
    /// messages, and any other code throws the fallback text. For example, 205 reaches the final
    /// throw.
    /// </summary>
    public void ThrowHVSetSpeedExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. A 306 result returns, and a 104 result falls
    /// through to the final throw.
    /// </summary>
    public void ThrowHVSetPitchExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed: 0 or 306 returns, 101 or 202 throws a message,
    /// anything else throws the fallback.
    /// </summary>
    public void ThrowHVSetVolumeExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, including the quiet return on 306.
    /// </summary>
    public void ThrowHVSetFormatExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. Only 101 and 202 produce Japanese messages.
    /// </summary>
    public void ThrowHVSetEmotionExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }
    

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed: two codes return and two throw messages.
    /// </summary>
    public void ThrowHVSetEffectExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. For example, 108 has no case here and throws the
    /// fallback.
    /// </summary>
    public void ThrowHVSetIntonationExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, so 306 is not treated as an error.
    /// </summary>
    public void ThrowHVSetUnvoiceExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, with the same fallback text for unknown codes.
    /// </summary>
    public void ThrowHVSetEndPauseExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed: 0 and 306 return.
    /// </summary>
    public void ThrowHVSetReadTimeExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. Only 101 and 202 have their own messages.
    /// </summary>
    public void ThrowHVSetReadDateExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, including the return on 306.
    /// </summary>
    public void ThrowHVSetReadTelExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. Every code other than 0, 101, 202 and 306 throws
    /// the fallback.
    /// </summary>
    public void ThrowHVSetReadMDateExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed: two codes return and two throw messages.
    /// </summary>
    public void ThrowHVSetReadDayExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, so a 306 result from this setter returns normally.
    /// </summary>
    public void ThrowHVSetReadAlphaExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed. For example, 202 throws the not-initialised
    /// message.
    /// </summary>
    public void ThrowHVSetReadNumExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, although its name has no Ex.
    /// </summary>
    public void ThrowHVSetReadSignFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Has no Throw prefix in its name but behaves like the other setters: it returns on 0 or 306
    /// and throws otherwise.
    /// </summary>
    public void HVSetDelimiterFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Same mapping as ThrowHVSetSpeedExFailed, with 306 accepted alongside 0.
    /// </summary>
    public void ThrowHVSetFilterExFailed(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }

    /// <summary>
    /// Although its name does not end in Failed, it follows the same four-way setter mapping, so a
    /// code other than 0 or 306 throws.
    /// </summary>
    public void ThrowHVSetNasalEx(int result)
    {
        switch (result)
        {
            case ConstHverrNo:
                return;
            case ConstHverrParam:
                throw new Exception($"引数が不正です。範囲外の値が指定されています。");
            case ConstHverrNotinit:
                throw new Exception($"初期化処理（HVInitLib()）が実行されていません。初期化処理を実行後、本関数を呼び出してください。");
            case ConstHverrSetopt:
                return;
        }
        throw new Exception($"SetSpeedExFailed");
    }
}
