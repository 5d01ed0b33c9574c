/*
 * Loads the voice library from a path, looks up each export by name into an unmanaged stdcall
 * function pointer, and wraps the calls the synthesizer makes in instance methods. A missing
 * export leaves its pointer null, so loading still succeeds and the failure appears only when that
 * wrapper runs ThrowIfNull. Strings go out through ToNative and stay pinned with fixed for the
 * length of the call; out values come back through stack locals. Every wrapper returns the
 * library's int result untouched, so the caller has to judge success; none throws on a failing
 * code.
 */
using System.Runtime.InteropServices;
using System.Text;
using Cydevex.Extensions.Logging;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.PInvoke.Interop;

/// <summary>
/// Loading of the library and the calls the synthesizer makes. Strings cross as Shift_JIS
/// (code page 932) with a terminating zero.
/// </summary>
public sealed unsafe partial class HitVoiceDll
{
    /// <summary>
    /// Function pointers are called directly with no marshalling layer, so every argument must
    /// already be a plain value or pointer; that is why strings become pinned byte buffers and out
    /// values pass through local ints.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<byte*, int, int, int*, int> _HVWorkBufSize;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int, int*, int*, int> _HVWaveOut;
    private readonly delegate* unmanaged[Stdcall]<byte*, byte*, int, WordOption*, int> _HVDicRegWordEx;

    /// <summary>
    /// Loads the library at the path. An export the library lacks stays null, and calling it
    /// throws InvalidOperationException.
    /// </summary>
    public HitVoiceDll(string dllPath)
    {
        // The logger is created before the library is loaded, so it exists even if
        // NativeLibrary.Load throws.
        _logger = LogManager.CreateLogger<HitVoiceDll>();
        // NativeLibrary.Load throws when the library cannot be loaded, and no export lookup is
        // attempted after that.
        _dllHandle = NativeLibrary.Load(dllPath);
        // Each cast turns an address from Export into a typed function pointer; the signature in
        // the cast has to match what the library exports, because a mismatch is not detected here
        // and corrupts the call.
        _HVAbort = (delegate* unmanaged[Stdcall]<int, int>)Export("HVAbort");
        _HVCheckSym = (delegate* unmanaged[Stdcall]<int, byte*, int>)Export("HVCheckSym");
        _HVContinue = (delegate* unmanaged[Stdcall]<int, int>)Export("HVContinue");
        _HVDicClose = (delegate* unmanaged[Stdcall]<int, int>)Export("HVDicClose");
        _HVDicDelWord = (delegate* unmanaged[Stdcall]<byte*, int>)Export("HVDicDelWord");
        _HVDicOpen = (delegate* unmanaged[Stdcall]<byte*, int>)Export("HVDicOpen");
        _HVDicRegWord = (delegate* unmanaged[Stdcall]<byte*, byte*, int, int, int>)Export("HVDicRegWord");
        _HVInitLib = (delegate* unmanaged[Stdcall]<byte*, int>)Export("HVInitLib");
        _HVMakeSym = (delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int>)Export("HVMakeSym");
        _HVNext = (delegate* unmanaged[Stdcall]<int, int>)Export("HVNext");
        _HVPause = (delegate* unmanaged[Stdcall]<int, int>)Export("HVPause");
        _HVSetCmdPauseParam = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetCmdPauseParam");
        _HVSetCommand = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetCommand");
        _HVSetCommandEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetCommandEx");
        _HVSetDelimiter = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetDelimiter");
        _HVSetDelimiterEx = (delegate* unmanaged[Stdcall]<int, int, int, int>)Export("HVSetDelimiterEx");
        _HVSetEffect = (delegate* unmanaged[Stdcall]<HitVoiceEffect, int>)Export("HVSetEffect");
        _HVSetEffectEx = (delegate* unmanaged[Stdcall]<HitVoiceEffect, int, int>)Export("HVSetEffectEx");
        _HVSetEffectParam = (delegate* unmanaged[Stdcall]<int, int, int, int>)Export("HVSetEffectParam");
        _HVSetEmotion = (delegate* unmanaged[Stdcall]<HitVoiceEmotion, int>)Export("HVSetEmotion");
        _HVSetEmotionEx = (delegate* unmanaged[Stdcall]<HitVoiceEmotion, int, int>)Export("HVSetEmotionEx");
        _HVSetEndPause = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetEndPause");
        _HVSetEndPauseEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetEndPauseEx");
        _HVSetEndPauseParam = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetEndPauseParam");
        _HVSetFilter = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetFilter");
        _HVSetFilterEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetFilterEx");
        _HVSetFormat = (delegate* unmanaged[Stdcall]<HitVoiceFormat, int>)Export("HVSetFormat");
        _HVSetFormatEx = (delegate* unmanaged[Stdcall]<HitVoiceFormat, int, int>)Export("HVSetFormatEx");
        _HVSetFurigana = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetFurigana");
        _HVSetFurigana2 = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetFurigana2");
        _HVSetFurigana2Ex = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetFurigana2Ex");
        _HVSetFuriganaEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetFuriganaEx");
        _HVSetIntonation = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetIntonation");
        _HVSetIntonationEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetIntonationEx");
        _HVSetKind = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetKind");
        _HVSetKindEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetKindEx");
        _HVSetLogFile = (delegate* unmanaged[Stdcall]<byte*, byte*, byte*, int, int, int, int, int>)Export("HVSetLogFile");
        _HVSetNasal = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetNasal");
        _HVSetNasalEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetNasalEx");
        _HVSetPitch = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetPitch");
        _HVSetPitchEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetPitchEx");
        _HVSetReadAlpha = (delegate* unmanaged[Stdcall]<HitVoiceReadAlpha, int>)Export("HVSetReadAlpha");
        _HVSetReadAlphaEx = (delegate* unmanaged[Stdcall]<HitVoiceReadAlpha, int, int>)Export("HVSetReadAlphaEx");
        _HVSetReadDate = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetReadDate");
        _HVSetReadDateEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetReadDateEx");
        _HVSetReadDay = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetReadDay");
        _HVSetReadDayEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetReadDayEx");
        _HVSetReadMDate = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetReadMDate");
        _HVSetReadMDateEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetReadMDateEx");
        _HVSetReadNum = (delegate* unmanaged[Stdcall]<HitVoiceReadNum, int>)Export("HVSetReadNum");
        _HVSetReadNumEx = (delegate* unmanaged[Stdcall]<HitVoiceReadNum, int, int>)Export("HVSetReadNumEx");
        _HVSetReadSign = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetReadSign");
        _HVSetReadSignEx = (delegate* unmanaged[Stdcall]<int, int, int, int>)Export("HVSetReadSignEx");
        _HVSetReadTel = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetReadTel");
        _HVSetReadTelEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetReadTelEx");
        _HVSetReadTime = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetReadTime");
        _HVSetReadTimeEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetReadTimeEx");
        _HVSetSpeed = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetSpeed");
        _HVSetSpeedEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetSpeedEx");
        _HVSetUnvoice = (delegate* unmanaged[Stdcall]<bool, int>)Export("HVSetUnvoice");
        _HVSetUnvoiceEx = (delegate* unmanaged[Stdcall]<bool, int, int>)Export("HVSetUnvoiceEx");
        _HVSetVolume = (delegate* unmanaged[Stdcall]<int, int>)Export("HVSetVolume");
        _HVSetVolumeEx = (delegate* unmanaged[Stdcall]<int, int, int>)Export("HVSetVolumeEx");
        _HVSymPreset = (delegate* unmanaged[Stdcall]<int, byte*, int>)Export("HVSymPreset");
        _HVTalk = (delegate* unmanaged[Stdcall]<int, byte*, int, int>)Export("HVTalk");
        _HVTalkSym = (delegate* unmanaged[Stdcall]<int, byte*, int, int>)Export("HVTalkSym");
        // HVTermLib takes no arguments and returns nothing, unlike every other export bound here,
        // which returns int.
        _HVTermLib = (delegate* unmanaged[Stdcall]<void>)Export("HVTermLib");
        _HVTextPreset = (delegate* unmanaged[Stdcall]<int, byte*, int>)Export("HVTextPreset");
        _HVUpdateUserDic = (delegate* unmanaged[Stdcall]<int>)Export("HVUpdateUserDic");
        _HVWaveFile = (delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int>)Export("HVWaveFile");
        _HVWaveFileSym = (delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int>)Export("HVWaveFileSym");
        _HVDicRegWord2 = (delegate* unmanaged[Stdcall]<byte*, byte*, int, int, int, int>)Export("HVDicRegWord2");
        _HVVersion = (delegate* unmanaged[Stdcall]<byte*, int>)Export("HVVersion");
        _HVWorkBufSize = (delegate* unmanaged[Stdcall]<byte*, int, int, int*, int>)Export("HVWorkBufSize");
        _HVWaveOut = (delegate* unmanaged[Stdcall]<int, byte*, int, int*, int*, int>)Export("HVWaveOut");
        _HVDicRegWordEx = (delegate* unmanaged[Stdcall]<byte*, byte*, int, WordOption*, int>)Export("HVDicRegWordEx");
        // HVDicRegWord2 is the optional export whose presence is recorded, so callers can test
        // HVDic2Supported instead of running into ThrowIfNull.
        HVDic2Supported = _HVDicRegWord2 != null;
    }

    /// <summary>
    /// On .NET, code page 932 is available only after CodePagesEncodingProvider has been
    /// registered; before that GetEncoding throws, and every string conversion here depends on it.
    /// </summary>
    private static Encoding SJis => Encoding.GetEncoding(932);

    /// <summary>
    /// TryGetExport returns false for an absent name, giving 0; cast to a function pointer that is
    /// null, which ThrowIfNull then reports.
    /// </summary>
    private nint Export(string name) => NativeLibrary.TryGetExport(_dllHandle, name, out var address) ? address : 0;

    /// <summary>
    /// The zero is appended before encoding, so "ab" becomes three bytes with the last one zero and
    /// the library can find the end of the text.
    /// </summary>
    private static byte[] ToNative(string value) => SJis.GetBytes(value + "\0");

    /// <summary>
    /// Guards each wrapper so an export the library lacks fails as a managed exception naming the
    /// wrapper instead of a call through a null pointer.
    /// </summary>
    private static void ThrowIfNull(void* function, string name)
    {
        if (function == null)
            throw new InvalidOperationException($"{name} is null");
    }

    /// <summary>
    /// The size comes back through a local because an out parameter's address cannot be taken
    /// without fixing it; threadCount and maxStringLength pass through unchanged.
    /// </summary>
    public int HVWorkBufSize(string dataFolder, int threadCount, int maxStringLength, out int size)
    {
        ThrowIfNull(_HVWorkBufSize, nameof(HVWorkBufSize));
        int value;
        // fixed pins the fresh array from ToNative so it cannot move during the call; the pointer
        // is valid only inside this block.
        fixed (byte* folder = ToNative(dataFolder))
        {
            var result = _HVWorkBufSize(folder, threadCount, maxStringLength, &value);
            size = value;
            return result;
        }
    }

    /// <summary>
    /// The buffer is passed on as a raw pointer, so the caller must provide memory that does not
    /// move while the library may use it.
    /// </summary>
    public int HVInitLib(byte* buffer)
    {
        ThrowIfNull(_HVInitLib, nameof(HVInitLib));
        return _HVInitLib(buffer);
    }

    /// <summary>
    /// The symbol is read up to the terminating zero of the buffer; on failure it is empty.
    /// </summary>
    public int HVMakeSym(int thread, string text, out string symbol, int bufferSize)
    {
        ThrowIfNull(_HVMakeSym, nameof(HVMakeSym));
        // The output buffer is managed and sized by the caller's bufferSize; the library writes at
        // most that many bytes.
        var buffer = new byte[bufferSize];
        fixed (byte* source = ToNative(text))
        fixed (byte* output = buffer)
        {
            var result = _HVMakeSym(thread, source, output, bufferSize);
            // The first zero byte ends the symbol: with bufferSize 8 and a zero at index 3, three
            // bytes are decoded; with no zero at all the whole buffer is decoded, and bufferSize 0
            // yields an empty string.
            var length = Array.IndexOf(buffer, (byte)0);
            // A non-zero result leaves the symbol empty whatever the buffer holds, while the
            // result code is still returned.
            symbol = result == 0 ? SJis.GetString(buffer, 0, length < 0 ? bufferSize : length) : "";
            return result;
        }
    }

    public int HVDicOpen(string folder)
    {
        ThrowIfNull(_HVDicOpen, nameof(HVDicOpen));
        // The folder path is sent as a zero-terminated Shift_JIS string through the same pinning
        // as the other text calls.
        fixed (byte* path = ToNative(folder))
            return _HVDicOpen(path);
    }

    /// <summary>
    /// save is passed straight on as an int flag.
    /// </summary>
    public int HVDicClose(int save)
    {
        ThrowIfNull(_HVDicClose, nameof(HVDicClose));
        return _HVDicClose(save);
    }

    /// <summary>
    /// Takes no arguments, so only the null check stands between the caller and the export.
    /// </summary>
    public int HVUpdateUserDic()
    {
        ThrowIfNull(_HVUpdateUserDic, nameof(HVUpdateUserDic));
        return _HVUpdateUserDic();
    }

    public int HVDicRegWordEx(string word, string reading, HitVoiceHinshi hinshi, in WordOption option)
    {
        ThrowIfNull(_HVDicRegWordEx, nameof(HVDicRegWordEx));
        // The in parameter is a read-only reference whose address cannot be taken directly, so it
        // is copied to a local and the library receives a pointer to that copy; changes the
        // library makes there are not seen by the caller.
        var copy = option;
        fixed (byte* hyoki = ToNative(word))
        fixed (byte* yomi = ToNative(reading))
            return _HVDicRegWordEx(hyoki, yomi, (int)hinshi, &copy);
    }

    /// <summary>
    /// Sends the text for the given thread; like every wrapper here it returns the raw result
    /// without checking it.
    /// </summary>
    public int HVTextPreset(int thread, string text)
    {
        ThrowIfNull(_HVTextPreset, nameof(HVTextPreset));
        fixed (byte* source = ToNative(text))
            return _HVTextPreset(thread, source);
    }

    /// <summary>
    /// Same path as HVTextPreset, but for symbol text such as HVMakeSym produces.
    /// </summary>
    public int HVSymPreset(int thread, string symbol)
    {
        ThrowIfNull(_HVSymPreset, nameof(HVSymPreset));
        fixed (byte* source = ToNative(symbol))
            return _HVSymPreset(thread, source);
    }

    /// <summary>
    /// The buffer is used as given: the caller must supply at least length bytes that stay in place
    /// during the call, and written and end come back through locals.
    /// </summary>
    public int HVWaveOut(int thread, byte* buffer, int length, out int written, out int end)
    {
        ThrowIfNull(_HVWaveOut, nameof(HVWaveOut));
        int w, e;
        var result = _HVWaveOut(thread, buffer, length, &w, &e);
        written = w;
        end = e;
        return result;
    }

    /// <summary>
    /// The Ex setters all follow one pattern: null check, then the value and thread number passed
    /// through unchanged, with the raw result returned.
    /// </summary>
    public int HVSetKindEx(int value, int thread)
    {
        ThrowIfNull(_HVSetKindEx, nameof(HVSetKindEx));
        return _HVSetKindEx(value, thread);
    }

    public int HVSetSpeedEx(int value, int thread)
    {
        ThrowIfNull(_HVSetSpeedEx, nameof(HVSetSpeedEx));
        return _HVSetSpeedEx(value, thread);
    }

    public int HVSetPitchEx(int value, int thread)
    {
        ThrowIfNull(_HVSetPitchEx, nameof(HVSetPitchEx));
        return _HVSetPitchEx(value, thread);
    }

    public int HVSetVolumeEx(int value, int thread)
    {
        ThrowIfNull(_HVSetVolumeEx, nameof(HVSetVolumeEx));
        return _HVSetVolumeEx(value, thread);
    }

    /// <summary>
    /// Enum values cross as their underlying numbers, since the function pointer types take the
    /// enum types directly.
    /// </summary>
    public int HVSetFormatEx(HitVoiceFormat value, int thread)
    {
        ThrowIfNull(_HVSetFormatEx, nameof(HVSetFormatEx));
        return _HVSetFormatEx(value, thread);
    }

    public int HVSetEmotionEx(HitVoiceEmotion value, int thread)
    {
        ThrowIfNull(_HVSetEmotionEx, nameof(HVSetEmotionEx));
        return _HVSetEmotionEx(value, thread);
    }

    public int HVSetEffectEx(HitVoiceEffect value, int thread)
    {
        ThrowIfNull(_HVSetEffectEx, nameof(HVSetEffectEx));
        return _HVSetEffectEx(value, thread);
    }

    public int HVSetIntonationEx(int value, int thread)
    {
        ThrowIfNull(_HVSetIntonationEx, nameof(HVSetIntonationEx));
        return _HVSetIntonationEx(value, thread);
    }

    /// <summary>
    /// bool setters hand the flag to the function pointer as it is; the value and thread are not
    /// checked here.
    /// </summary>
    public int HVSetUnvoiceEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetUnvoiceEx, nameof(HVSetUnvoiceEx));
        return _HVSetUnvoiceEx(value, thread);
    }

    public int HVSetEndPauseEx(int value, int thread)
    {
        ThrowIfNull(_HVSetEndPauseEx, nameof(HVSetEndPauseEx));
        return _HVSetEndPauseEx(value, thread);
    }

    public int HVSetReadTimeEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetReadTimeEx, nameof(HVSetReadTimeEx));
        return _HVSetReadTimeEx(value, thread);
    }

    public int HVSetReadDateEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetReadDateEx, nameof(HVSetReadDateEx));
        return _HVSetReadDateEx(value, thread);
    }

    public int HVSetReadTelEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetReadTelEx, nameof(HVSetReadTelEx));
        return _HVSetReadTelEx(value, thread);
    }

    public int HVSetReadMDateEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetReadMDateEx, nameof(HVSetReadMDateEx));
        return _HVSetReadMDateEx(value, thread);
    }

    public int HVSetReadDayEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetReadDayEx, nameof(HVSetReadDayEx));
        return _HVSetReadDayEx(value, thread);
    }

    public int HVSetReadAlphaEx(HitVoiceReadAlpha value, int thread)
    {
        ThrowIfNull(_HVSetReadAlphaEx, nameof(HVSetReadAlphaEx));
        return _HVSetReadAlphaEx(value, thread);
    }

    public int HVSetReadNumEx(HitVoiceReadNum value, int thread)
    {
        ThrowIfNull(_HVSetReadNumEx, nameof(HVSetReadNumEx));
        return _HVSetReadNumEx(value, thread);
    }

    public int HVSetFilterEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetFilterEx, nameof(HVSetFilterEx));
        return _HVSetFilterEx(value, thread);
    }

    public int HVSetNasalEx(bool value, int thread)
    {
        ThrowIfNull(_HVSetNasalEx, nameof(HVSetNasalEx));
        return _HVSetNasalEx(value, thread);
    }

    /// <summary>
    /// Unlike the text calls, the character arrives already as a Shift_JIS code in an int and is
    /// not converted through ToNative; it and on are passed unchanged, with no thread argument.
    /// </summary>
    public int HVSetReadSign(int sjisCode, int on)
    {
        ThrowIfNull(_HVSetReadSign, nameof(HVSetReadSign));
        return _HVSetReadSign(sjisCode, on);
    }

    /// <summary>
    /// index and on pass straight through, and there is no thread argument, unlike the Ex setters.
    /// </summary>
    public int HVSetDelimiter(int index, int on)
    {
        ThrowIfNull(_HVSetDelimiter, nameof(HVSetDelimiter));
        return _HVSetDelimiter(index, on);
    }
}
