using Cydevex.Voices.FS.Voice;

namespace Cydevex.Voices.FS.Auth;

/// <summary>
/// 利用できる音声かどうかを判定する。
/// </summary>
public delegate bool FsVoiceChecker(FsVoiceTemplate template);
