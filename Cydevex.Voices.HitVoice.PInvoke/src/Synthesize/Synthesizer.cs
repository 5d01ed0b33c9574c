/*
 * Wraps a native speech library loaded from a DLL path, offering text-to-symbol conversion, a user
 * dictionary rebuild and audio synthesis from either text or symbol strings. Initialize loads the
 * library, asks it how much working memory it needs, allocates that, hands it to the library and
 * creates one single-entry semaphore per native thread slot. Every other public method checks
 * Initialized first. Each conversion or synthesis call claims a slot through GetThread, applies
 * the setting to that slot, pulls audio into a buffer that restarts at double size when the
 * library reports it full, and releases the slot in finally. Terminate waits on every slot before
 * freeing native state, and TErrorHandler turns native result codes into retry decisions or
 * exceptions.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Microsoft.Extensions.Logging;

using Cydevex.Extensions;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.PInvoke.Interop;
using Cydevex.Voices.HitVoice.Settings;

using ZLogger;

namespace Cydevex.Voices.HitVoice.PInvoke.Synthesize;

/// <summary>
/// HitVoice 合成プロセス用クラス
/// </summary>
/// <typeparam name="TUseMode">使用ライブラリの使用モード</typeparam>
[Logging("StaticLogger", "_logger")]
public sealed class Synthesizer<TUseMode, TErrorHandler>
    : ISynthesizer, IDisposable
    where TUseMode : struct, Enum
    where TErrorHandler : IHitVoiceResult, new()
{

    /// <summary>
    /// Dll
    /// </summary>
    public HitVoiceDll? Dll { get; private set; }

    /// <summary>
    /// バッファ
    /// </summary>
    public nint Buffer { get; private set; }

    /// <inheritdoc/>
    public void Dispose()
    {
        // Delegates to Terminate, which does nothing when not initialized, so a repeated Dispose
        // has no further effect.
        Terminate();
    }

    /// <summary>
    /// Dll のパス
    /// </summary>
    public string? DllPath { get; private set; }

    /// <summary>
    /// データフォルダー
    /// </summary>
    public string? DataFolder { get; private set; }

    /// <summary>
    /// スレッド数
    /// </summary>
    public int ThreadCount { get; private set; }

    /// <summary>
    /// 最大文字列長
    /// </summary>
    public int MaxStringLength { get; private set; }

    /// <summary>
    /// スレッド用セマフォ
    /// </summary>
    public SemaphoreSlim[]? ThreadSemaphores { get; private set; }

    /// <summary>
    /// 初期化フラグ
    /// </summary>
    [MemberNotNullWhen(true, nameof(Dll), nameof(Buffer), nameof(DllPath), nameof(DataFolder), nameof(VoiceInfos), nameof(ThreadSemaphores))]
    public bool Initialized
    {
        [MemberNotNullWhen(true, nameof(Dll), nameof(Buffer), nameof(DllPath), nameof(DataFolder), nameof(VoiceInfos), nameof(ThreadSemaphores))]
        get;
        [MemberNotNullWhen(true, nameof(Dll), nameof(Buffer), nameof(DllPath), nameof(DataFolder), nameof(VoiceInfos), nameof(ThreadSemaphores))]
        private set;
    }

    /// <summary>
    /// 声の情報
    /// </summary>
    public HitVoiceInfo[]? VoiceInfos { get; private set; }

    /// <inheritdoc/>
    public void Terminate()
    {
        // Waiting on each slot semaphore in turn blocks until every in-flight call has released
        // its slot, and then holds all slots, so no call can be inside the library while it is
        // torn down.
        if (Initialized)
        {
            foreach (var threadSemaphore in ThreadSemaphores)
            {
                threadSemaphore.Wait();
            }
            // The order matters: the library is terminated before the work buffer it was
            // initialized with is freed, and the DLL is unloaded only after both.
            Dll.HVTermLib();
            Marshal.FreeCoTaskMem(Buffer);
            Dll.Dispose();
            Dll = null;
            Buffer = 0;
            DllPath = null;
            DataFolder = null;
            ThreadCount = 0;
            MaxStringLength = 0;
            VoiceInfos = null;
            Initialized = false;
            // The slots are released and disposed only after every field has been cleared and
            // Initialized is false.
            foreach (var threadSemaphore in ThreadSemaphores)
            {
                threadSemaphore.Release();
                threadSemaphore.Dispose();
            }
            ThreadSemaphores = null;
        }
    }

    /// <inheritdoc/>
    public string ConvertToSymbol(string text, CancellationToken cancellationToken)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        var (semaphore, thread) = GetThread(cancellationToken);

        try
        {
            _logger.OnTrace()?.ZLogTrace($"HVMakeSym Start {text}");
            // The output capacity starts at 512 and doubles after each attempt, giving 512, 1024,
            // 2048 and so on, for as long as the handler treats the result as a retry.
            var bufferSize = 512;
            int result;
            string symbol;
            do
            {
                result = Dll.HVMakeSym(thread, text, out symbol, bufferSize);
                bufferSize *= 2;
            } while (_errorHandler.HVMakeSymNeedRetry(result));
            // After the loop the result is either a success or a code that needs no retry; the
            // handler throws for the failure case.
            _errorHandler.ThrowHVMakeSymFailed(result);
            _logger.OnTrace()?.ZLogTrace($"HVMakeSym End {symbol}");
            return symbol;
        }
        finally
        {
            semaphore.Release();
        }
    }

    /// <inheritdoc/>
    public void UpdateDictionary(IEnumerable<HitVoiceEntry> requestEntries)
    {
        // Repeats the Initialized check because it is a local function, and the check is what lets
        // Dll be used without a null warning.
        void Register(HitVoiceEntry entry)
        {
            if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }
            var wordOption = entry.WordOption;
            var result = Dll.HVDicRegWordEx(
                entry.Word,
                entry.Reading,
                entry.Hinshi,
                in wordOption);
            // Throws on a failed registration; the callers below decide whether that aborts the
            // update.
            _errorHandler.ThrowHVDicRegWordExFailed(result);
        }

        if (!Initialized)
        {
            throw new InvalidOperationException("Not Initialized");
        }

        // The user dictionary file is recreated, then opened, closed with argument 1 and pushed to
        // the library once, all before any entry is added.
        HitVoiceUserDicFile.Recreate(DataFolder);
        var result0 = Dll.HVDicOpen(DataFolder);
        _errorHandler.ThrowHVDicOpenFailed(result0);
        var result1 = Dll.HVDicClose(1);
        _errorHandler.ThrowHVDicCloseFailed(result1);
        var result2 = Dll.HVUpdateUserDic();
        _errorHandler.ThrowHVUpdateUserDicFailed(result2);

        _logger.OnDebug()?.ZLogDebug($"辞書編集クラスオープン");
        // Reopened so the entries below can be registered into the dictionary.
        var result3 = Dll.HVDicOpen(DataFolder);
        _errorHandler.ThrowHVDicOpenFailed(result3);

        ///<summary>
        /// 何らかの動作確認の結果、最初の行には意味不明な出力があるので、それを回避するための稼働させるだけの行を追加
        ///</summary>
        var defaultEntry = new HitVoiceEntry(
            "ＪｕｋｅＤｏＸ",
            "ジュークドックス",
            HitVoiceHinshi.普通名詞,
            new WordOption(HitVoiceHinshi.普通名詞));
        _logger.OnInformation()?.ZLogInformation($"不具合回避のために既定の項目を追加します。{defaultEntry}", defaultEntry);
        // Registered outside any try, so a failure here ends the whole method with an exception.
        Register(defaultEntry);

        // Each requested entry has its own try, so a failing entry is logged and skipped while the
        // remaining entries are still registered.
        foreach (var hitVoiceEntry in requestEntries)
        {
            try
            {
                _logger.OnInformation()?.ZLogInformation($"項目を追加します。{hitVoiceEntry}", hitVoiceEntry);
                Register(hitVoiceEntry);
            }
            catch (Exception e)
            {
                _logger.OnError()?.ZLogError(e, $"{e}");
            }
        }

        // Closing with argument 1 and then updating the user dictionary is the same sequence used
        // above after the recreate, here applied after the entries are registered.
        var result4 = Dll.HVDicClose(1);
        _errorHandler.ThrowHVDicCloseFailed(result4);
        var result5 = Dll.HVUpdateUserDic();
        _errorHandler.ThrowHVUpdateUserDicFailed(result5);
    }

    /// <inheritdoc/>
    public byte[] SynthesizeText(string text, HitVoiceSetting setting, CancellationToken cancellationToken)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        var (semaphore, thread) = GetThread(cancellationToken);

        try
        {
            _logger.OnTrace()?.ZLogTrace($"スレッド取得 {thread}");
            _logger.OnTrace()?.ZLogTrace($"設定適用 {setting}");
            // Settings are applied on every call because the slot keeps whatever the previous
            // caller on that slot set.
            UpdateSetting(setting, thread);

            // Each attempt starts with 1,048,576 bytes; when SynthText reports a full buffer,
            // synthesis restarts from the beginning at 2 MiB, then 4 MiB, and so on.
            var bufferSize = 1024 * 1024;
            while (true)
            {
                if (SynthText(text, thread, bufferSize, cancellationToken, out var bytes))
                {
                    return bytes;
                }
                bufferSize *= 2;
            }
        }
        finally
        {
            semaphore.Release();
        }
    }

    /// <inheritdoc/>
    public byte[] SynthesizeSymbol(string symbol, HitVoiceSetting setting, CancellationToken cancellationToken)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        var (semaphore, thread) = GetThread(cancellationToken);

        try
        {
            _logger.OnTrace()?.ZLogTrace($"スレッド取得 {thread}");
            UpdateSetting(setting, thread);

            // Same retry scheme as SynthesizeText, but the input goes through SynthSymbol as a
            // symbol string.
            var bufferSize = 1024 * 1024;
            while (true)
            {
                if (SynthSymbol(symbol, thread, bufferSize, cancellationToken, out var bytes))
                {
                    return bytes;
                }
                bufferSize *= 2;
            }
        }
        finally
        {
            semaphore.Release();
        }
    }

    /// <inheritdoc/>
    public EngineStatus GetStatus()
    {
        // The first argument is always true; the remaining values are read as they stand, so they
        // are null or empty after Terminate or after a failed Initialize.
        return new EngineStatus(true, Initialized, DllPath, DataFolder, VoiceInfos, "分離プロセスモードで正常に稼働しています。");
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="dllPath"></param>
    /// <param name="dataFolder"></param>
    /// <param name="threadCount"></param>
    /// <param name="maxStringLength"></param>
    /// <param name="useMode"></param>
    public unsafe void Initialize(string dllPath, string dataFolder, int threadCount, int maxStringLength, TUseMode useMode)
    {
        // Any exception is logged and swallowed; a caller learns of failure only by finding
        // Initialized still false.
        try
        {
            // ２重起動・２重起動レジストリをここでは行わない。起動側に処理を寄せる

            if (Initialized)
            {
                // A repeated call keeps the existing configuration, even when the new arguments
                // differ.
                return;
            }

            _logger.OnTrace()?.ZLogTrace($"Load DLL {dllPath}");
            Dll = new HitVoiceDll(dllPath);

            _logger.OnTrace()?.ZLogTrace($"HVWorkBufSize {dataFolder} {threadCount} {maxStringLength}");
            // The library reports the working memory size it needs for this data folder, thread
            // count and maximum string length; exactly that many bytes are allocated below and
            // later freed with FreeCoTaskMem in Terminate.
            var result0 = Dll.HVWorkBufSize(
                dataFolder,
                threadCount,
                maxStringLength,
                out var bufferSize);
            _errorHandler.ThrowHVWorkBufSizeFailed(result0);
            _logger.OnTrace()?.ZLogTrace($"HVInitLib {bufferSize}");
            Buffer = Marshal.AllocCoTaskMem(bufferSize);
            var result1 = Dll.HVInitLib((byte*)Buffer);
            _errorHandler.ThrowHVInitLibFailed(result1);

            DllPath = dllPath;
            DataFolder = dataFolder;
            ThreadCount = threadCount;
            MaxStringLength = maxStringLength;
            VoiceInfos = HitVoiceInfos.GetVoiceInfos(dataFolder, useMode);
            // Each SemaphoreSlim(1, 1) guards one native slot, and its index is the thread number
            // passed to native calls, so each slot serves at most one managed call at a time.
            ThreadSemaphores = Enumerable.Range(0, threadCount).Select(_ => new SemaphoreSlim(1, 1)).ToArray();
            // Set only after every other field has been assigned, so a partly finished
            // initialization is never reported as initialized.
            Initialized = true;
            _logger.OnTrace()?.ZLogTrace($"Synthesizer Initialization Secceed {dllPath}");
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            // Clearing these fields leaves the instance reporting not initialized, so later calls
            // throw InvalidOperationException.
            DllPath = null;
            DataFolder = null;
            ThreadCount = 0;
            MaxStringLength = 0;
            VoiceInfos = null;
            ThreadSemaphores = null;
            Initialized = false;
            _logger.OnTrace()?.ZLogTrace($"Synthesizer Initialization Failed {dllPath}");
            return;
        }
    }

    /// <summary>
    /// Presets the text on the slot, then repeatedly asks HVWaveOut for the next chunk of audio and
    /// appends it, stopping on a handler-defined success or when endFlag is 1. It returns false
    /// when the library reports a full buffer.
    /// </summary>
    private unsafe bool SynthText(string text, int thread, int bufferSize, CancellationToken cancellationToken, [NotNullWhen(true)] out byte[]? data)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        var bufferWriter = new ArrayBufferWriter<byte>(bufferSize);

        _logger.OnTrace()?.ZLogTrace($"HVTextPreset {text}");
        var result = Dll.HVTextPreset(
            thread,
            text);
        _errorHandler.ThrowHVTextPresetFailed(result);

        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // GetSpan guarantees at least bufferSize free bytes and may return more, so the actual
            // span length is what is passed to the library.
            var outBuf = bufferWriter.GetSpan(bufferSize);
            // Pinning keeps the span's memory at a fixed address while native code writes into it.
            fixed (byte* pOutBuf = &outBuf.GetPinnableReference())
            {
                _logger.OnTrace()?.ZLogTrace($"HVWaveOut Start");
                var waveOutResult = Dll.HVWaveOut(
                    thread,
                    pOutBuf,
                    outBuf.Length,
                    out var written,
                    out var endFlag);

                // Result codes are checked in order: a handler-defined success ends the loop, a
                // full buffer abandons the attempt, and anything else goes to
                // ThrowHVWaveOutFailed. Only when that returns is the chunk committed below.
                if (_errorHandler.HVWaveOutSucceed(waveOutResult))
                {
                    break;
                }
                else if (waveOutResult == _errorHandler.HverrBuffull)
                {
                    // A full buffer abandons this attempt; the caller retries from scratch with a
                    // larger size. Other errors throw, so the retry ends.
                    data = null;
                    return false;
                }
                else
                {
                    _errorHandler.ThrowHVWaveOutFailed(waveOutResult);
                }

                // Committing the written bytes moves the next GetSpan past them, so chunks
                // accumulate in order.
                bufferWriter.Advance(written);

                _logger.OnTrace()?.ZLogTrace($"HVWaveOut End {written}");

                // An endFlag of 1 marks the last chunk of this utterance.
                if (endFlag == 1)
                {
                    _logger.OnTrace()?.ZLogTrace($"endFlag == 1");
                    break;
                }
            }
        }

        // Copies only the committed bytes, not the writer's spare capacity.
        data = bufferWriter.WrittenMemory.ToArray();
        return true;
    }


    /// <summary>
    /// Follows the same chunk loop as SynthText, but presets a symbol string, and the preset
    /// happens before the writer is created.
    /// </summary>
    private unsafe bool SynthSymbol(string symbol, int thread, int bufferSize, CancellationToken cancellationToken, [NotNullWhen(true)] out byte[]? data)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        _logger.OnTrace()?.ZLogTrace($"HVSymPreset {symbol}");
        var result = Dll.HVSymPreset(
            thread,
            symbol);
        _errorHandler.ThrowHVSymPresetFailed(result);

        var bufferWriter = new ArrayBufferWriter<byte>(bufferSize);

        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var outBuf = bufferWriter.GetSpan(bufferSize);
            fixed (byte* pOutBuf = &outBuf.GetPinnableReference())
            {
                _logger.OnTrace()?.ZLogTrace($"HVWaveOut Start");
                // Unlike SynthText, this passes bufferSize, the amount requested from GetSpan, as
                // the output length rather than the span's actual length.
                var waveOutResult = Dll.HVWaveOut(
                    thread,
                    pOutBuf,
                    bufferSize,
                    out var written,
                    out var endFlag);

                // Here the loop ends on the handler's HverrWavend code, not on the
                // HVWaveOutSucceed check used by SynthText.
                if (waveOutResult == _errorHandler.HverrWavend)
                {
                    break;
                }
                else if (waveOutResult == _errorHandler.HverrBuffull)
                {
                    data = null;
                    return false;
                }
                else
                {
                    _errorHandler.ThrowHVWaveOutFailed(waveOutResult);
                }

                _logger.OnTrace()?.ZLogTrace($"HVWaveOut End {written}");

                bufferWriter.Advance(written);
                if (endFlag == 1)
                {
                    _logger.OnTrace()?.ZLogTrace($"endFlag == 1");
                    break;
                }
            }
        }

        data = bufferWriter.WrittenMemory.ToArray();
        return true;
    }

    /// <summary>
    /// Pushes each field of the setting to the library in a fixed order, throwing at the first
    /// failed call. Values already applied before that call remain in effect on the slot.
    /// </summary>
    private void UpdateSetting(HitVoiceSetting setting, int thread)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        _logger.OnTrace()?.ZLogTrace($"UpdateSetting Start {setting}");
        var result0 = Dll.HVSetKindEx(setting.NativeKind, thread);
        _errorHandler.ThrowHVSetKindExFailed(result0);
        var result1 = Dll.HVSetSpeedEx(setting.FixedSpeed, thread);
        _errorHandler.ThrowHVSetSpeedExFailed(result1);
        var result2 = Dll.HVSetPitchEx(setting.Pitch, thread);
        _errorHandler.ThrowHVSetPitchExFailed(result2);
        var result3 = Dll.HVSetVolumeEx(setting.Volume, thread);
        _errorHandler.ThrowHVSetVolumeExFailed(result3);
        var result4 = Dll.HVSetFormatEx(setting.Format, thread);
        _errorHandler.ThrowHVSetFormatExFailed(result4);
        var result5 = Dll.HVSetEmotionEx(setting.Emotion, thread);
        _errorHandler.ThrowHVSetEmotionExFailed(result5);
        var result6 = Dll.HVSetEffectEx(setting.Effect, thread);
        _errorHandler.ThrowHVSetEffectExFailed(result6);
        var result7 = Dll.HVSetIntonationEx(setting.Intonation, thread);
        _errorHandler.ThrowHVSetIntonationExFailed(result7);
        var result8 = Dll.HVSetUnvoiceEx(setting.Unvoice, thread);
        _errorHandler.ThrowHVSetUnvoiceExFailed(result8);
        var result9 = Dll.HVSetEndPauseEx(setting.EndPause, thread);
        _errorHandler.ThrowHVSetEndPauseExFailed(result9);
        var result10 = Dll.HVSetReadTimeEx(setting.ReadTime, thread);
        _errorHandler.ThrowHVSetReadTimeExFailed(result10);
        var result11 = Dll.HVSetReadDateEx(setting.ReadDate, thread);
        _errorHandler.ThrowHVSetReadDateExFailed(result11);
        var result12 = Dll.HVSetReadTelEx(setting.ReadTel, thread);
        _errorHandler.ThrowHVSetReadTelExFailed(result12);
        var result13 = Dll.HVSetReadMDateEx(setting.ReadMDate, thread);
        _errorHandler.ThrowHVSetReadMDateExFailed(result13);
        var result14 = Dll.HVSetReadDayEx(setting.ReadDay, thread);
        _errorHandler.ThrowHVSetReadDayExFailed(result14);
        var result15 = Dll.HVSetReadAlphaEx(setting.ReadAlpha, thread);
        _errorHandler.ThrowHVSetReadAlphaExFailed(result15);
        var result16 = Dll.HVSetReadNumEx(setting.ReadNum, thread);
        _errorHandler.ThrowHVSetReadNumExFailed(result16);

        // Each sign in SignAll is switched on (1) when the setting lists it and off (0) otherwise;
        // the native index is the sign's Shift_JIS code. This call takes no thread argument.
        foreach (var requestSign in HitVoiceSigns.SignAll)
        {
            var index = (int)CharCodeHelper.GetSJisCharCode(requestSign);
            var sw = setting.ReadSign.Contains(requestSign) ? 1 : 0;
            var result17 = Dll.HVSetReadSign(index, sw);
            _errorHandler.ThrowHVSetReadSignFailed(result17);
        }

        // Delimiter indices 0 through 7 are each mapped to a flag, and each index is sent as 1
        // when that flag is set in the setting, otherwise 0.
        foreach (var (index, requestSign) in Enumerable.Range(0, 8).Select(i => (i, HitVoiceDelimitersHelper.IndexToHitVoiceDelimiters(i))))
        {
            var sw = setting.Delimiter.HasFlag(requestSign) ? 1 : 0;
            var result18 = Dll.HVSetDelimiter(index, sw);
            _errorHandler.HVSetDelimiterFailed(result18);
        }

        var result19 = Dll.HVSetFilterEx(setting.Filter, thread);
        _errorHandler.ThrowHVSetFilterExFailed(result19);
        var result20 = Dll.HVSetNasalEx(setting.Nasal, thread);
        _errorHandler.ThrowHVSetNasalEx(result20);
        _logger.OnTrace()?.ZLogTrace($"UpdateSetting End {setting}");
    }

    /// <summary>
    /// Polls the slots in index order, waiting up to 50 ms on each, and starts the pass again until
    /// one is acquired. With three busy slots, one pass waits up to 150 ms. Lower indices are tried
    /// first, and cancellation throws from Wait.
    /// </summary>
    private (SemaphoreSlim, int) GetThread(CancellationToken cancellationToken)
    {
        if (!Initialized) { throw new InvalidOperationException("Not Initialized"); }

        while (true)
        {
            foreach (var (threadSemaphore, i) in ThreadSemaphores.WithIndex())
            {
                if (threadSemaphore.Wait(50, cancellationToken))
                {
                    // The caller owns this semaphore and must release it, which every caller does
                    // in a finally block.
                    return (threadSemaphore, i);
                }
            }
        }
    }

    /// <summary>
    /// Created once per instance through the new() constraint and used only through the
    /// IHitVoiceResult interface.
    /// </summary>
    private readonly IHitVoiceResult _errorHandler = new TErrorHandler();
    
    [IgnoreDataMember]
    private readonly ILogger<Synthesizer<TUseMode, TErrorHandler>> _logger = LogManager.CreateLogger<Synthesizer<TUseMode, TErrorHandler>>();

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger("Synthesizer");
}
