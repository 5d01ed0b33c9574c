/*
 * Wraps a native speech library that is loaded once and referenced through _dllHandle, calling its
 * exports only through unmanaged stdcall function pointers kept in read-only fields. Because the
 * fields are read-only, the handle, every pointer and HVDic2Supported are set during construction
 * and never change afterwards. The static constructor registers extra code pages so strings can be
 * converted to non-Unicode byte buffers for the byte* parameters. Calls must go through these
 * pointers while the library is loaded, so HVTermLib has to run before Dispose releases the
 * handle.
 */
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Microsoft.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.Voices.HitVoice.Dictionary;
using Cydevex.Voices.HitVoice.Settings;
using ZLogger;

namespace Cydevex.Voices.HitVoice.PInvoke.Interop;

/// <summary>
/// HitVoice Synthesis DLL.
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed unsafe partial class HitVoiceDll : IDisposable
{
    /// <summary>
    /// Native library handle released by Dispose; every function pointer below points into this
    /// library and is valid only while it stays loaded.
    /// </summary>
    private readonly nint _dllHandle;
    /// <summary>
    /// In each pointer type the last type argument is the return value and the rest are parameters
    /// in call order. Here one int goes in and an int status comes back.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVAbort;
    /// <summary>
    /// Every byte* parameter takes the address of a native buffer, and that buffer must stay fixed
    /// in memory until the call returns.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int> _HVCheckSym;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVContinue;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVDicClose;
    private readonly delegate* unmanaged[Stdcall]<byte*, int> _HVDicDelWord;
    private readonly delegate* unmanaged[Stdcall]<byte*, int> _HVDicOpen;
    /// <summary>
    /// Takes two byte* buffers followed by two ints, and returns an int.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<byte*, byte*, int, int, int> _HVDicRegWord;
    private readonly delegate* unmanaged[Stdcall]<byte*, int> _HVInitLib;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int> _HVMakeSym;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVNext;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVPause;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetCmdPauseParam;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetCommand;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetCommandEx;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetDelimiter;
    private readonly delegate* unmanaged[Stdcall]<int, int, int, int> _HVSetDelimiterEx;
    /// <summary>
    /// Parameters typed with an enum pass that enum's underlying value across the boundary with no
    /// conversion.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<HitVoiceEffect, int> _HVSetEffect;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceEffect, int, int> _HVSetEffectEx;
    private readonly delegate* unmanaged[Stdcall]<int, int, int, int> _HVSetEffectParam;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceEmotion, int> _HVSetEmotion;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceEmotion, int, int> _HVSetEmotionEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetEndPause;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetEndPauseEx;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetEndPauseParam;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetFilter;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetFilterEx;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceFormat, int> _HVSetFormat;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceFormat, int, int> _HVSetFormatEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetFurigana;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetFurigana2;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetFurigana2Ex;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetFuriganaEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetIntonation;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetIntonationEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetKind;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetKindEx;
    /// <summary>
    /// Takes three byte* buffers followed by four ints, the widest signature among these exports.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<byte*, byte*, byte*, int, int, int, int, int> _HVSetLogFile;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetNasal;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetNasalEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetPitch;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetPitchEx;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceReadAlpha, int> _HVSetReadAlpha;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceReadAlpha, int, int> _HVSetReadAlphaEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetReadDate;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetReadDateEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetReadDay;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetReadDayEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetReadMDate;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetReadMDateEx;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceReadNum, int> _HVSetReadNum;
    private readonly delegate* unmanaged[Stdcall]<HitVoiceReadNum, int, int> _HVSetReadNumEx;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetReadSign;
    private readonly delegate* unmanaged[Stdcall]<int, int, int, int> _HVSetReadSignEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetReadTel;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetReadTelEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetReadTime;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetReadTimeEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetSpeed;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetSpeedEx;
    private readonly delegate* unmanaged[Stdcall]<bool, int> _HVSetUnvoice;
    private readonly delegate* unmanaged[Stdcall]<bool, int, int> _HVSetUnvoiceEx;
    private readonly delegate* unmanaged[Stdcall]<int, int> _HVSetVolume;
    private readonly delegate* unmanaged[Stdcall]<int, int, int> _HVSetVolumeEx;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int> _HVSymPreset;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int, int> _HVTalk;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int, int> _HVTalkSym;
    /// <summary>
    /// The only export here that takes no arguments and returns nothing, so HVTermLib has no status
    /// to check.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<void> _HVTermLib;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, int> _HVTextPreset;
    private readonly delegate* unmanaged[Stdcall]<int> _HVUpdateUserDic;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int> _HVWaveFile;
    private readonly delegate* unmanaged[Stdcall]<int, byte*, byte*, int, int> _HVWaveFileSym;

    /// <summary>
    /// This export takes the same two buffers as _HVDicRegWord plus one more int, for three ints in
    /// all.
    /// </summary>
    private readonly delegate* unmanaged[Stdcall]<byte*, byte*, int, int, int, int> _HVDicRegWord2;
    private readonly delegate* unmanaged[Stdcall]<byte*, int> _HVVersion;

    /// <summary>
    /// Runs once, before the type is first used, so every instance can rely on the extra encodings
    /// being available.
    /// </summary>
    static HitVoiceDll()
    {
        // Without registering this provider, Encoding.GetEncoding on .NET Core supports only a few
        // built-in encodings and throws for other code pages.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Shared by every instance and named after the class, and kept out of serialization. The
    /// Logging attribute refers to this field and _logger by name.
    /// </summary>
    [IgnoreDataMember]
    static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(HitVoiceDll));

    [IgnoreDataMember]
    readonly ILogger<HitVoiceDll> _logger;

    /// <summary>
    /// Get-only, so its value is fixed once construction finishes.
    /// </summary>
    public bool HVDic2Supported { get; }

    /// <summary>
    /// Once the handle is freed the library may be unloaded, so no function pointer may be called
    /// after this. Call HVTermLib first.
    /// </summary>
    public void Dispose()
    {
        NativeLibrary.Free(_dllHandle);
    }

    /// <summary>
    /// 感情表現読み上げエンジンの解放を行います。
    /// アプリケーション終了時に必ず呼び出します。
    /// </summary>
    public void HVTermLib()
    {
        // A null pointer means the export was never resolved. Throwing here turns that into a
        // managed exception instead of a jump to address zero.
        if (_HVTermLib == null)
            throw new InvalidOperationException("HVTermLib is null");
        _HVTermLib();
    }
}
