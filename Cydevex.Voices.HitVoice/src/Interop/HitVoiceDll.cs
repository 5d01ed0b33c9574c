/*
 * Loads a native library from a given path and exposes its exports as strongly typed delegate
 * properties. The constructor checks that the file exists and loads it with LoadLibrary. It then
 * resolves each export by name through GetProcAddress and turns each address into a delegate of
 * the matching HitVoiceFunctions type. Most exports are required, and a missing one makes the
 * constructor throw; five dictionary exports are optional, stay null when absent, and are
 * summarised by HVDic2Supported. The module handle is the only instance state these steps share,
 * and Dispose releases it with FreeLibrary, after which none of the delegates may be invoked
 * because they point into that module.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Extensions.Logging;

using ZLogger;

using Cydevex.Extensions.Logging;

namespace Cydevex.Voices.HitVoice.Interop;

/// <summary>
/// Each instance owns one module handle, and every delegate property is bound against it. Two
/// instances created from the same path each take their own LoadLibrary reference, and each Dispose
/// gives back only its own.
/// </summary>
public sealed class HitVoiceDll : IDisposable
{
  #region | Constructors |

  /// <summary>
  /// <see cref="HitVoiceDll"/> <see langword="class"/> の新しいインスタンスを生成します。
  /// </summary>
  /// <param name="dllPath">Shared_Hvc.dll のパス。</param>
  /// <exception cref="System.ArgumentException">指定されたファイルが存在しなし場合にスローされます。</exception>
  public HitVoiceDll(string dllPath)
  {
    // The existence check runs before LoadLibrary so that a wrong path is reported as an
    // ArgumentException naming the path rather than as a bare zero handle. A null or empty path
    // makes File.Exists return false and also ends up in this branch.
    if (!File.Exists(dllPath))
    {
      // The parameter name passed to the exception is dllPath, so callers catching
      // ArgumentException can tell a bad path from a failed function lookup, which reports
      // functionName.
      throw new ArgumentException($"DLLファイル{dllPath}が存在しません。", nameof(dllPath));
    }
    // LoadLibrary can still fail on a file that exists, for example when it is not a loadable
    // module for this process or a module it depends on cannot be found. It returns IntPtr.Zero in
    // that case, which is checked next.
    _hModule = NativeMethods.LoadLibrary(dllPath);
    if (_hModule == IntPtr.Zero)
    {
      // This message differs from the missing-file one, so a log shows whether the path was wrong
      // or the load itself failed. The handle is zero here, so there is nothing to release before
      // throwing.
      throw new ArgumentException($"DLLファイル{dllPath}の読み込みに失敗しました。", nameof(dllPath));
    }

    // Each required export is looked up by the string that nameof produces for its property, so a
    // property name must match the exported symbol exactly, including case. Renaming a property
    // without a matching export makes the lookup fail and the constructor throw. The first failing
    // lookup aborts construction, so the properties after it are never assigned.
    HVWorkBufSize = GetHitVoiceFunction<HitVoiceFunctions.HVWorkBufSize>(_hModule, nameof(HVWorkBufSize));
    HVInitLib = GetHitVoiceFunction<HitVoiceFunctions.HVInitLib>(_hModule, nameof(HVInitLib));
    HVTermLib = GetHitVoiceFunction<HitVoiceFunctions.HVTermLib>(_hModule, nameof(HVTermLib));
    HVTextPreset = GetHitVoiceFunction<HitVoiceFunctions.HVTextPreset>(_hModule, nameof(HVTextPreset));
    HVWaveOut = GetHitVoiceFunction<HitVoiceFunctions.HVWaveOut>(_hModule, nameof(HVWaveOut));
    HVTalk = GetHitVoiceFunction<HitVoiceFunctions.HVTalk>(_hModule, nameof(HVTalk));
    HVWaveFile = GetHitVoiceFunction<HitVoiceFunctions.HVWaveFile>(_hModule, nameof(HVWaveFile));
    HVSymPreset = GetHitVoiceFunction<HitVoiceFunctions.HVSymPreset>(_hModule, nameof(HVSymPreset));
    HVTalkSym = GetHitVoiceFunction<HitVoiceFunctions.HVTalkSym>(_hModule, nameof(HVTalkSym));
    HVWaveFileSym = GetHitVoiceFunction<HitVoiceFunctions.HVWaveFileSym>(_hModule, nameof(HVWaveFileSym));
    HVMakeSym = GetHitVoiceFunction<HitVoiceFunctions.HVMakeSym>(_hModule, nameof(HVMakeSym));
    HVCheckSym = GetHitVoiceFunction<HitVoiceFunctions.HVCheckSym>(_hModule, nameof(HVCheckSym));
    HVStatus = GetHitVoiceFunction<HitVoiceFunctions.HVStatus>(_hModule, nameof(HVStatus));
    HVAbort = GetHitVoiceFunction<HitVoiceFunctions.HVAbort>(_hModule, nameof(HVAbort));
    HVPause = GetHitVoiceFunction<HitVoiceFunctions.HVPause>(_hModule, nameof(HVPause));
    HVContinue = GetHitVoiceFunction<HitVoiceFunctions.HVContinue>(_hModule, nameof(HVContinue));
    HVNext = GetHitVoiceFunction<HitVoiceFunctions.HVNext>(_hModule, nameof(HVNext));
    HVGetKind = GetHitVoiceFunction<HitVoiceFunctions.HVGetKind>(_hModule, nameof(HVGetKind));
    HVSetKind = GetHitVoiceFunction<HitVoiceFunctions.HVSetKind>(_hModule, nameof(HVSetKind));
    HVGetSpeed = GetHitVoiceFunction<HitVoiceFunctions.HVGetSpeed>(_hModule, nameof(HVGetSpeed));
    HVSetSpeed = GetHitVoiceFunction<HitVoiceFunctions.HVSetSpeed>(_hModule, nameof(HVSetSpeed));
    HVGetPitch = GetHitVoiceFunction<HitVoiceFunctions.HVGetPitch>(_hModule, nameof(HVGetPitch));
    HVSetPitch = GetHitVoiceFunction<HitVoiceFunctions.HVSetPitch>(_hModule, nameof(HVSetPitch));
    HVGetVolume = GetHitVoiceFunction<HitVoiceFunctions.HVGetVolume>(_hModule, nameof(HVGetVolume));
    HVSetVolume = GetHitVoiceFunction<HitVoiceFunctions.HVSetVolume>(_hModule, nameof(HVSetVolume));
    HVGetFormat = GetHitVoiceFunction<HitVoiceFunctions.HVGetFormat>(_hModule, nameof(HVGetFormat));
    HVSetFormat = GetHitVoiceFunction<HitVoiceFunctions.HVSetFormat>(_hModule, nameof(HVSetFormat));
    HVGetEmotion = GetHitVoiceFunction<HitVoiceFunctions.HVGetEmotion>(_hModule, nameof(HVGetEmotion));
    HVSetEmotion = GetHitVoiceFunction<HitVoiceFunctions.HVSetEmotion>(_hModule, nameof(HVSetEmotion));
    HVGetEffect = GetHitVoiceFunction<HitVoiceFunctions.HVGetEffect>(_hModule, nameof(HVGetEffect));
    HVSetEffect = GetHitVoiceFunction<HitVoiceFunctions.HVSetEffect>(_hModule, nameof(HVSetEffect));
    HVGetIntonation = GetHitVoiceFunction<HitVoiceFunctions.HVGetIntonation>(_hModule, nameof(HVGetIntonation));
    HVSetIntonation = GetHitVoiceFunction<HitVoiceFunctions.HVSetIntonation>(_hModule, nameof(HVSetIntonation));
    HVGetUnvoice = GetHitVoiceFunction<HitVoiceFunctions.HVGetUnvoice>(_hModule, nameof(HVGetUnvoice));
    HVSetUnvoice = GetHitVoiceFunction<HitVoiceFunctions.HVSetUnvoice>(_hModule, nameof(HVSetUnvoice));
    HVGetEndPause = GetHitVoiceFunction<HitVoiceFunctions.HVGetEndPause>(_hModule, nameof(HVGetEndPause));
    HVSetEndPause = GetHitVoiceFunction<HitVoiceFunctions.HVSetEndPause>(_hModule, nameof(HVSetEndPause));
    HVGetReadTime = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadTime>(_hModule, nameof(HVGetReadTime));
    HVSetReadTime = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadTime>(_hModule, nameof(HVSetReadTime));
    HVGetReadDate = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadDate>(_hModule, nameof(HVGetReadDate));
    HVSetReadDate = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadDate>(_hModule, nameof(HVSetReadDate));
    HVGetReadTel = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadTel>(_hModule, nameof(HVGetReadTel));
    HVSetReadTel = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadTel>(_hModule, nameof(HVSetReadTel));
    HVGetReadMDate = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadMDate>(_hModule, nameof(HVGetReadMDate));
    HVSetReadMDate = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadMDate>(_hModule, nameof(HVSetReadMDate));
    HVGetReadDay = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadDay>(_hModule, nameof(HVGetReadDay));
    HVSetReadDay = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadDay>(_hModule, nameof(HVSetReadDay));
    HVGetReadAlpha = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadAlpha>(_hModule, nameof(HVGetReadAlpha));
    HVSetReadAlpha = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadAlpha>(_hModule, nameof(HVSetReadAlpha));
    HVGetReadNum = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadNum>(_hModule, nameof(HVGetReadNum));
    HVSetReadNum = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadNum>(_hModule, nameof(HVSetReadNum));
    HVGetReadSign = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadSign>(_hModule, nameof(HVGetReadSign));
    HVSetReadSign = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadSign>(_hModule, nameof(HVSetReadSign));
    HVGetDelimiter = GetHitVoiceFunction<HitVoiceFunctions.HVGetDelimiter>(_hModule, nameof(HVGetDelimiter));
    HVSetDelimiter = GetHitVoiceFunction<HitVoiceFunctions.HVSetDelimiter>(_hModule, nameof(HVSetDelimiter));
    HVGetFilter = GetHitVoiceFunction<HitVoiceFunctions.HVGetFilter>(_hModule, nameof(HVGetFilter));
    HVSetFilter = GetHitVoiceFunction<HitVoiceFunctions.HVSetFilter>(_hModule, nameof(HVSetFilter));
    HVGetNasal = GetHitVoiceFunction<HitVoiceFunctions.HVGetNasal>(_hModule, nameof(HVGetNasal));
    HVSetNasal = GetHitVoiceFunction<HitVoiceFunctions.HVSetNasal>(_hModule, nameof(HVSetNasal));
    HVGetCommand = GetHitVoiceFunction<HitVoiceFunctions.HVGetCommand>(_hModule, nameof(HVGetCommand));
    HVSetCommand = GetHitVoiceFunction<HitVoiceFunctions.HVSetCommand>(_hModule, nameof(HVSetCommand));
    HVGetFurigana = GetHitVoiceFunction<HitVoiceFunctions.HVGetFurigana>(_hModule, nameof(HVGetFurigana));
    HVSetFurigana = GetHitVoiceFunction<HitVoiceFunctions.HVSetFurigana>(_hModule, nameof(HVSetFurigana));
    HVGetFurigana2 = GetHitVoiceFunction<HitVoiceFunctions.HVGetFurigana2>(_hModule, nameof(HVGetFurigana2));
    HVSetFurigana2 = GetHitVoiceFunction<HitVoiceFunctions.HVSetFurigana2>(_hModule, nameof(HVSetFurigana2));
    HVGetKindEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetKindEx>(_hModule, nameof(HVGetKindEx));
    HVSetKindEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetKindEx>(_hModule, nameof(HVSetKindEx));
    HVGetSpeedEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetSpeedEx>(_hModule, nameof(HVGetSpeedEx));
    HVSetSpeedEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetSpeedEx>(_hModule, nameof(HVSetSpeedEx));
    HVGetPitchEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetPitchEx>(_hModule, nameof(HVGetPitchEx));
    HVSetPitchEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetPitchEx>(_hModule, nameof(HVSetPitchEx));
    HVGetVolumeEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetVolumeEx>(_hModule, nameof(HVGetVolumeEx));
    HVSetVolumeEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetVolumeEx>(_hModule, nameof(HVSetVolumeEx));
    HVGetFormatEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetFormatEx>(_hModule, nameof(HVGetFormatEx));
    HVSetFormatEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetFormatEx>(_hModule, nameof(HVSetFormatEx));
    HVGetEmotionEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetEmotionEx>(_hModule, nameof(HVGetEmotionEx));
    HVSetEmotionEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetEmotionEx>(_hModule, nameof(HVSetEmotionEx));
    HVGetEffectEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetEffectEx>(_hModule, nameof(HVGetEffectEx));
    HVSetEffectEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetEffectEx>(_hModule, nameof(HVSetEffectEx));
    HVGetIntonationEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetIntonationEx>(_hModule, nameof(HVGetIntonationEx));
    HVSetIntonationEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetIntonationEx>(_hModule, nameof(HVSetIntonationEx));
    HVGetUnvoiceEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetUnvoiceEx>(_hModule, nameof(HVGetUnvoiceEx));
    HVSetUnvoiceEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetUnvoiceEx>(_hModule, nameof(HVSetUnvoiceEx));
    HVGetEndPauseEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetEndPauseEx>(_hModule, nameof(HVGetEndPauseEx));
    HVSetEndPauseEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetEndPauseEx>(_hModule, nameof(HVSetEndPauseEx));
    HVGetReadTimeEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadTimeEx>(_hModule, nameof(HVGetReadTimeEx));
    HVSetReadTimeEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadTimeEx>(_hModule, nameof(HVSetReadTimeEx));
    HVGetReadDateEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadDateEx>(_hModule, nameof(HVGetReadDateEx));
    HVSetReadDateEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadDateEx>(_hModule, nameof(HVSetReadDateEx));
    HVGetReadTelEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadTelEx>(_hModule, nameof(HVGetReadTelEx));
    HVSetReadTelEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadTelEx>(_hModule, nameof(HVSetReadTelEx));
    HVGetReadMDateEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadMDateEx>(_hModule, nameof(HVGetReadMDateEx));
    HVSetReadMDateEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadMDateEx>(_hModule, nameof(HVSetReadMDateEx));
    HVGetReadDayEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadDayEx>(_hModule, nameof(HVGetReadDayEx));
    HVSetReadDayEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadDayEx>(_hModule, nameof(HVSetReadDayEx));
    HVGetReadAlphaEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadAlphaEx>(_hModule, nameof(HVGetReadAlphaEx));
    HVSetReadAlphaEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadAlphaEx>(_hModule, nameof(HVSetReadAlphaEx));
    HVGetReadNumEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadNumEx>(_hModule, nameof(HVGetReadNumEx));
    HVSetReadNumEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadNumEx>(_hModule, nameof(HVSetReadNumEx));
    HVGetReadSignEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetReadSignEx>(_hModule, nameof(HVGetReadSignEx));
    HVSetReadSignEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetReadSignEx>(_hModule, nameof(HVSetReadSignEx));
    HVGetDelimiterEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetDelimiterEx>(_hModule, nameof(HVGetDelimiterEx));
    HVSetDelimiterEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetDelimiterEx>(_hModule, nameof(HVSetDelimiterEx));
    HVGetFilterEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetFilterEx>(_hModule, nameof(HVGetFilterEx));
    HVSetFilterEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetFilterEx>(_hModule, nameof(HVSetFilterEx));
    HVGetNasalEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetNasalEx>(_hModule, nameof(HVGetNasalEx));
    HVSetNasalEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetNasalEx>(_hModule, nameof(HVSetNasalEx));
    HVGetCommandEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetCommandEx>(_hModule, nameof(HVGetCommandEx));
    HVSetCommandEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetCommandEx>(_hModule, nameof(HVSetCommandEx));
    HVGetFuriganaEx = GetHitVoiceFunction<HitVoiceFunctions.HVGetFuriganaEx>(_hModule, nameof(HVGetFuriganaEx));
    HVSetFuriganaEx = GetHitVoiceFunction<HitVoiceFunctions.HVSetFuriganaEx>(_hModule, nameof(HVSetFuriganaEx));
    HVGetFurigana2Ex = GetHitVoiceFunction<HitVoiceFunctions.HVGetFurigana2Ex>(_hModule, nameof(HVGetFurigana2Ex));
    HVSetFurigana2Ex = GetHitVoiceFunction<HitVoiceFunctions.HVSetFurigana2Ex>(_hModule, nameof(HVSetFurigana2Ex));
    HVGetEndPauseParam = GetHitVoiceFunction<HitVoiceFunctions.HVGetEndPauseParam>(_hModule, nameof(HVGetEndPauseParam));
    HVSetEndPauseParam = GetHitVoiceFunction<HitVoiceFunctions.HVSetEndPauseParam>(_hModule, nameof(HVSetEndPauseParam));
    HVGetCmdPauseParam = GetHitVoiceFunction<HitVoiceFunctions.HVGetCmdPauseParam>(_hModule, nameof(HVGetCmdPauseParam));
    HVSetCmdPauseParam = GetHitVoiceFunction<HitVoiceFunctions.HVSetCmdPauseParam>(_hModule, nameof(HVSetCmdPauseParam));
    HVGetEffectParam = GetHitVoiceFunction<HitVoiceFunctions.HVGetEffectParam>(_hModule, nameof(HVGetEffectParam));
    HVSetEffectParam = GetHitVoiceFunction<HitVoiceFunctions.HVSetEffectParam>(_hModule, nameof(HVSetEffectParam));
    HVDicOpen = GetHitVoiceFunction<HitVoiceFunctions.HVDicOpen>(_hModule, nameof(HVDicOpen));
    HVDicClose = GetHitVoiceFunction<HitVoiceFunctions.HVDicClose>(_hModule, nameof(HVDicClose));
    HVDicRegWord = GetHitVoiceFunction<HitVoiceFunctions.HVDicRegWord>(_hModule, nameof(HVDicRegWord));
    HVDicDelWord = GetHitVoiceFunction<HitVoiceFunctions.HVDicDelWord>(_hModule, nameof(HVDicDelWord));
    HVDicGetWord = GetHitVoiceFunction<HitVoiceFunctions.HVDicGetWord>(_hModule, nameof(HVDicGetWord));
    HVDicListWord = GetHitVoiceFunction<HitVoiceFunctions.HVDicListWord>(_hModule, nameof(HVDicListWord));
    HVDicGetCount = GetHitVoiceFunction<HitVoiceFunctions.HVDicGetCount>(_hModule, nameof(HVDicGetCount));
    HVDicRegWordEx = GetHitVoiceFunction<HitVoiceFunctions.HVDicRegWordEx>(_hModule, nameof(HVDicRegWordEx));
    HVDicListWordEx = GetHitVoiceFunction<HitVoiceFunctions.HVDicListWordEx>(_hModule, nameof(HVDicListWordEx));

    // HVDic2系関数は公式 SDK に含まれない関数のため、見つからない場合はスキップ
    HVDicRegWord2 = GetOptionalHitVoiceFunction<HitVoiceFunctions.HVDicRegWord2>(_hModule, nameof(HVDicRegWord2));
    // Each optional lookup is independent, so any subset of the five may be present. Their results
    // are combined only in the flag computed below.
    HVDicGetWord2 = GetOptionalHitVoiceFunction<HitVoiceFunctions.HVDicGetWord2>(_hModule, nameof(HVDicGetWord2));
    HVDicListWord2 = GetOptionalHitVoiceFunction<HitVoiceFunctions.HVDicListWord2>(_hModule, nameof(HVDicListWord2));
    HVDicRegWordEx2 = GetOptionalHitVoiceFunction<HitVoiceFunctions.HVDicRegWordEx2>(_hModule, nameof(HVDicRegWordEx2));
    HVDicListWordEx2 = GetOptionalHitVoiceFunction<HitVoiceFunctions.HVDicListWordEx2>(_hModule, nameof(HVDicListWordEx2));
    // The flag is true only when all five optional lookups returned a delegate. For example, with
    // four of the five exports present the array holds one null, All returns false, and the four
    // delegates that were found still stay set on their properties.
    HVDic2Supported = new Delegate?[]
    {
      HVDicRegWord2, HVDicGetWord2, HVDicListWord2, HVDicRegWordEx2, HVDicListWordEx2
    }.All(d => d != null);
    // The null-conditional skips the call whenever OnInformation returns null. Otherwise each
    // construction records in the log whether the optional set was complete.
    StaticLogger.OnInformation()?.LogInformation("HVDic2系関数のサポート: {0}", HVDic2Supported);

    // These four required exports are resolved after the optional block. A missing one still
    // throws, even though the optional lookups and the support log line have already run by then.
    HVVersion = GetHitVoiceFunction<HitVoiceFunctions.HVVersion>(_hModule, nameof(HVVersion));
    HVGetLogFile = GetHitVoiceFunction<HitVoiceFunctions.HVGetLogFile>(_hModule, nameof(HVGetLogFile));
    HVSetLogFile = GetHitVoiceFunction<HitVoiceFunctions.HVSetLogFile>(_hModule, nameof(HVSetLogFile));
    HVUpdateUserDic = GetHitVoiceFunction<HitVoiceFunctions.HVUpdateUserDic>(_hModule, nameof(HVUpdateUserDic));
  }

  #endregion

  #region | Properties |

  /// <summary>
  /// HVDic2系関数（拡張辞書機能）がサポートされているかどうかを取得します。
  /// 公式SDKに含まれない関数のため、見つからない場合は <see langword="false"/> になります。
  /// </summary>
  public bool HVDic2Supported { get; }

  /// <summary>
  /// Every delegate property is get-only and set once in the constructor from the export with the
  /// same name. A missing required export makes construction fail, so no non-nullable property is
  /// null on an instance that was constructed successfully.
  /// </summary>
  public HitVoiceFunctions.HVWorkBufSize HVWorkBufSize { get; }

  public HitVoiceFunctions.HVInitLib HVInitLib { get; }

  public HitVoiceFunctions.HVTermLib HVTermLib { get; }

  public HitVoiceFunctions.HVTextPreset HVTextPreset { get; }

  public HitVoiceFunctions.HVWaveOut HVWaveOut { get; }

  public HitVoiceFunctions.HVTalk HVTalk { get; }

  public HitVoiceFunctions.HVWaveFile HVWaveFile { get; }

  public HitVoiceFunctions.HVSymPreset HVSymPreset { get; }

  public HitVoiceFunctions.HVTalkSym HVTalkSym { get; }

  public HitVoiceFunctions.HVWaveFileSym HVWaveFileSym { get; }

  public HitVoiceFunctions.HVMakeSym HVMakeSym { get; }

  public HitVoiceFunctions.HVCheckSym HVCheckSym { get; }

  public HitVoiceFunctions.HVStatus HVStatus { get; }

  public HitVoiceFunctions.HVAbort HVAbort { get; }

  public HitVoiceFunctions.HVPause HVPause { get; }

  public HitVoiceFunctions.HVContinue HVContinue { get; }

  public HitVoiceFunctions.HVNext HVNext { get; }

  /// <summary>
  /// From here the exports come in Get/Set pairs, bound the same way as the others. The wrapper
  /// adds no checking of its own, so argument ranges and return codes are whatever the native
  /// function and its delegate type define.
  /// </summary>
  public HitVoiceFunctions.HVGetKind HVGetKind { get; }

  public HitVoiceFunctions.HVSetKind HVSetKind { get; }

  public HitVoiceFunctions.HVGetSpeed HVGetSpeed { get; }

  public HitVoiceFunctions.HVSetSpeed HVSetSpeed { get; }

  public HitVoiceFunctions.HVGetPitch HVGetPitch { get; }

  public HitVoiceFunctions.HVSetPitch HVSetPitch { get; }

  public HitVoiceFunctions.HVGetVolume HVGetVolume { get; }

  public HitVoiceFunctions.HVSetVolume HVSetVolume { get; }

  public HitVoiceFunctions.HVGetFormat HVGetFormat { get; }

  public HitVoiceFunctions.HVSetFormat HVSetFormat { get; }

  public HitVoiceFunctions.HVGetEmotion HVGetEmotion { get; }

  public HitVoiceFunctions.HVSetEmotion HVSetEmotion { get; }

  public HitVoiceFunctions.HVGetEffect HVGetEffect { get; }

  public HitVoiceFunctions.HVSetEffect HVSetEffect { get; }

  public HitVoiceFunctions.HVGetIntonation HVGetIntonation { get; }

  public HitVoiceFunctions.HVSetIntonation HVSetIntonation { get; }

  public HitVoiceFunctions.HVGetUnvoice HVGetUnvoice { get; }

  public HitVoiceFunctions.HVSetUnvoice HVSetUnvoice { get; }

  public HitVoiceFunctions.HVGetEndPause HVGetEndPause { get; }

  public HitVoiceFunctions.HVSetEndPause HVSetEndPause { get; }

  public HitVoiceFunctions.HVGetReadTime HVGetReadTime { get; }

  public HitVoiceFunctions.HVSetReadTime HVSetReadTime { get; }

  public HitVoiceFunctions.HVGetReadDate HVGetReadDate { get; }

  public HitVoiceFunctions.HVSetReadDate HVSetReadDate { get; }

  public HitVoiceFunctions.HVGetReadTel HVGetReadTel { get; }

  public HitVoiceFunctions.HVSetReadTel HVSetReadTel { get; }

  public HitVoiceFunctions.HVGetReadMDate HVGetReadMDate { get; }

  public HitVoiceFunctions.HVSetReadMDate HVSetReadMDate { get; }

  public HitVoiceFunctions.HVGetReadDay HVGetReadDay { get; }

  public HitVoiceFunctions.HVSetReadDay HVSetReadDay { get; }

  public HitVoiceFunctions.HVGetReadAlpha HVGetReadAlpha { get; }

  public HitVoiceFunctions.HVSetReadAlpha HVSetReadAlpha { get; }

  public HitVoiceFunctions.HVGetReadNum HVGetReadNum { get; }

  public HitVoiceFunctions.HVSetReadNum HVSetReadNum { get; }

  public HitVoiceFunctions.HVGetReadSign HVGetReadSign { get; }

  public HitVoiceFunctions.HVSetReadSign HVSetReadSign { get; }

  public HitVoiceFunctions.HVGetDelimiter HVGetDelimiter { get; }

  public HitVoiceFunctions.HVSetDelimiter HVSetDelimiter { get; }

  public HitVoiceFunctions.HVGetFilter HVGetFilter { get; }

  public HitVoiceFunctions.HVSetFilter HVSetFilter { get; }

  public HitVoiceFunctions.HVGetNasal HVGetNasal { get; }

  public HitVoiceFunctions.HVSetNasal HVSetNasal { get; }

  public HitVoiceFunctions.HVGetCommand HVGetCommand { get; }

  public HitVoiceFunctions.HVSetCommand HVSetCommand { get; }

  public HitVoiceFunctions.HVGetFurigana HVGetFurigana { get; }

  public HitVoiceFunctions.HVSetFurigana HVSetFurigana { get; }

  public HitVoiceFunctions.HVGetFurigana2 HVGetFurigana2 { get; }

  public HitVoiceFunctions.HVSetFurigana2 HVSetFurigana2 { get; }

  /// <summary>
  /// The Ex-suffixed pairs are separate exports with their own delegate types and are bound exactly
  /// like the unsuffixed ones. Nothing in this class links a pair to its unsuffixed counterpart.
  /// </summary>
  public HitVoiceFunctions.HVGetKindEx HVGetKindEx { get; }
  
  public HitVoiceFunctions.HVSetKindEx HVSetKindEx { get; }

  public HitVoiceFunctions.HVGetSpeedEx HVGetSpeedEx { get; }

  public HitVoiceFunctions.HVSetSpeedEx HVSetSpeedEx { get; }

  public HitVoiceFunctions.HVGetPitchEx HVGetPitchEx { get; }

  public HitVoiceFunctions.HVSetPitchEx HVSetPitchEx { get; }

  public HitVoiceFunctions.HVGetVolumeEx HVGetVolumeEx { get; }

  public HitVoiceFunctions.HVSetVolumeEx HVSetVolumeEx { get; }

  public HitVoiceFunctions.HVGetFormatEx HVGetFormatEx { get; }

  public HitVoiceFunctions.HVSetFormatEx HVSetFormatEx { get; }

  public HitVoiceFunctions.HVGetEmotionEx HVGetEmotionEx { get; }

  public HitVoiceFunctions.HVSetEmotionEx HVSetEmotionEx { get; }

  public HitVoiceFunctions.HVGetEffectEx HVGetEffectEx { get; }

  public HitVoiceFunctions.HVSetEffectEx HVSetEffectEx { get; }

  public HitVoiceFunctions.HVGetIntonationEx HVGetIntonationEx { get; }

  public HitVoiceFunctions.HVSetIntonationEx HVSetIntonationEx { get; }

  public HitVoiceFunctions.HVGetUnvoiceEx HVGetUnvoiceEx { get; }

  public HitVoiceFunctions.HVSetUnvoiceEx HVSetUnvoiceEx { get; }

  public HitVoiceFunctions.HVGetEndPauseEx HVGetEndPauseEx { get; }

  public HitVoiceFunctions.HVSetEndPauseEx HVSetEndPauseEx { get; }

  public HitVoiceFunctions.HVGetReadTimeEx HVGetReadTimeEx { get; }

  public HitVoiceFunctions.HVSetReadTimeEx HVSetReadTimeEx { get; }

  public HitVoiceFunctions.HVGetReadDateEx HVGetReadDateEx { get; }

  public HitVoiceFunctions.HVSetReadDateEx HVSetReadDateEx { get; }

  public HitVoiceFunctions.HVGetReadTelEx HVGetReadTelEx { get; }

  public HitVoiceFunctions.HVSetReadTelEx HVSetReadTelEx { get; }

  public HitVoiceFunctions.HVGetReadMDateEx HVGetReadMDateEx { get; }

  public HitVoiceFunctions.HVSetReadMDateEx HVSetReadMDateEx { get; }

  public HitVoiceFunctions.HVGetReadDayEx HVGetReadDayEx { get; }

  public HitVoiceFunctions.HVSetReadDayEx HVSetReadDayEx { get; }

  public HitVoiceFunctions.HVGetReadAlphaEx HVGetReadAlphaEx { get; }

  public HitVoiceFunctions.HVSetReadAlphaEx HVSetReadAlphaEx { get; }

  public HitVoiceFunctions.HVGetReadNumEx HVGetReadNumEx { get; }

  public HitVoiceFunctions.HVSetReadNumEx HVSetReadNumEx { get; }

  public HitVoiceFunctions.HVGetReadSignEx HVGetReadSignEx { get; }

  public HitVoiceFunctions.HVSetReadSignEx HVSetReadSignEx { get; }

  public HitVoiceFunctions.HVGetDelimiterEx HVGetDelimiterEx { get; }

  public HitVoiceFunctions.HVSetDelimiterEx HVSetDelimiterEx { get; }

  public HitVoiceFunctions.HVGetFilterEx HVGetFilterEx { get; }

  public HitVoiceFunctions.HVSetFilterEx HVSetFilterEx { get; }

  public HitVoiceFunctions.HVGetNasalEx HVGetNasalEx { get; }

  public HitVoiceFunctions.HVSetNasalEx HVSetNasalEx { get; }

  public HitVoiceFunctions.HVGetCommandEx HVGetCommandEx { get; }

  public HitVoiceFunctions.HVSetCommandEx HVSetCommandEx { get; }

  public HitVoiceFunctions.HVGetFuriganaEx HVGetFuriganaEx { get; }

  public HitVoiceFunctions.HVSetFuriganaEx HVSetFuriganaEx { get; }

  public HitVoiceFunctions.HVGetFurigana2Ex HVGetFurigana2Ex { get; }

  public HitVoiceFunctions.HVSetFurigana2Ex HVSetFurigana2Ex { get; }

  public HitVoiceFunctions.HVGetEndPauseParam HVGetEndPauseParam { get; }

  public HitVoiceFunctions.HVSetEndPauseParam HVSetEndPauseParam { get; }

  public HitVoiceFunctions.HVGetCmdPauseParam HVGetCmdPauseParam { get; }

  public HitVoiceFunctions.HVSetCmdPauseParam HVSetCmdPauseParam { get; }

  public HitVoiceFunctions.HVGetEffectParam HVGetEffectParam { get; }

  public HitVoiceFunctions.HVSetEffectParam HVSetEffectParam { get; }

  /// <summary>
  /// The dictionary exports from HVDicOpen to HVDicListWordEx are required, unlike the five
  /// suffixed-2 variants that follow. A library lacking any one of these cannot be wrapped at all.
  /// </summary>
  public HitVoiceFunctions.HVDicOpen HVDicOpen { get; }

  public HitVoiceFunctions.HVDicClose HVDicClose { get; }

  public HitVoiceFunctions.HVDicRegWord HVDicRegWord { get; }

  public HitVoiceFunctions.HVDicDelWord HVDicDelWord { get; }

  public HitVoiceFunctions.HVDicGetWord HVDicGetWord { get; }

  public HitVoiceFunctions.HVDicListWord HVDicListWord { get; }

  public HitVoiceFunctions.HVDicGetCount HVDicGetCount { get; }

  public HitVoiceFunctions.HVDicRegWordEx HVDicRegWordEx { get; }

  public HitVoiceFunctions.HVDicListWordEx HVDicListWordEx { get; }

  /// <summary>
  /// HVDic2系関数。公式SDKに含まれないため、<see langword="null"/> の可能性があります。
  /// </summary>
  public HitVoiceFunctions.HVDicRegWord2? HVDicRegWord2 { get; }

  /// <summary>
  /// HVDic2系関数。公式SDKに含まれないため、<see langword="null"/> の可能性があります。
  /// </summary>
  public HitVoiceFunctions.HVDicGetWord2? HVDicGetWord2 { get; }

  /// <summary>
  /// HVDic2系関数。公式SDKに含まれないため、<see langword="null"/> の可能性があります。
  /// </summary>
  public HitVoiceFunctions.HVDicListWord2? HVDicListWord2 { get; }

  /// <summary>
  /// HVDic2系関数。公式SDKに含まれないため、<see langword="null"/> の可能性があります。
  /// </summary>
  public HitVoiceFunctions.HVDicRegWordEx2? HVDicRegWordEx2 { get; }

  /// <summary>
  /// HVDic2系関数。公式SDKに含まれないため、<see langword="null"/> の可能性があります。
  /// </summary>
  public HitVoiceFunctions.HVDicListWordEx2? HVDicListWordEx2 { get; }

  public HitVoiceFunctions.HVVersion HVVersion { get; }

  public HitVoiceFunctions.HVGetLogFile HVGetLogFile { get; }

  public HitVoiceFunctions.HVSetLogFile HVSetLogFile { get; }

  public HitVoiceFunctions.HVUpdateUserDic HVUpdateUserDic { get; }

  #endregion

  #region | methods |

  /// <summary>
  /// FreeLibrary drops one reference on the module, and the operating system unmaps it only when
  /// the count reaches zero. Another live instance loaded from the same path therefore keeps the
  /// module mapped for its own delegates.
  /// </summary>
  public void Dispose()
  {
    NativeMethods.FreeLibrary(_hModule);
    // Zeroing the field means that a later read of _hModule sees no handle rather than the value
    // that was just released.
    _hModule = IntPtr.Zero;
  }

  /// <summary>
  /// Resolves a required export. GetProcAddress returns the export's address or IntPtr.Zero, and a
  /// zero result becomes an ArgumentException naming both the module handle and the function. The
  /// delegate's signature and marshaling come entirely from T, so T must match the native export;
  /// nothing here can check that.
  /// </summary>
  private static T GetHitVoiceFunction<T>(IntPtr hModule, string functionName) where T : Delegate
  {
    var p = NativeMethods.GetProcAddress(hModule, functionName);
    return p == IntPtr.Zero
      ? throw new ArgumentException($"モジュール{hModule}から関数{functionName}のポインターを取得することができませんでした。", nameof(functionName))
      : Marshal.GetDelegateForFunctionPointer<T>(p);
  }

  /// <summary>
  /// オプショナルな関数ポインターを取得します。見つからない場合は <see langword="null"/> を返します。
  /// </summary>
  private static T? GetOptionalHitVoiceFunction<T>(IntPtr hModule, string functionName) where T : Delegate
  {
    var p = NativeMethods.GetProcAddress(hModule, functionName);
    // Unlike the required lookup, a miss here does not stop construction. The missing export is
    // logged at error level and null is returned, and the constructor stores that null and later
    // folds it into HVDic2Supported.
    if (p == IntPtr.Zero)
    {
      // ZLogError inserts the handle and the function name into the message. The null-conditional
      // skips the call when OnError returns null, in which case the miss is not logged at all.
      StaticLogger.OnError()?.ZLogError("モジュール{0}から関数{1}のポインターを取得することができませんでした。", hModule, functionName);
      return null;
    }
    // This is reached only for a nonzero address. The delegate it returns is callable only while
    // the module stays loaded.
    return Marshal.GetDelegateForFunctionPointer<T>(p);
  }

  #endregion

  #region | static fields |

  /// <summary>
  /// One logger is shared by all instances and by both static lookup helpers. As a static field
  /// initializer it is created before the first constructor body runs, so the constructor can log
  /// through it. It depends on LogManager.LoggerFactory being available when the class is first
  /// used.
  /// </summary>
  private static readonly ILogger StaticLogger = LogManager.LoggerFactory.CreateLogger(nameof(HitVoiceDll));

  #endregion

  #region | fields |

  /// <summary>
  /// インスタンスのモジュールハンドルを表します。
  /// </summary>
  private IntPtr _hModule;

  #endregion
}
