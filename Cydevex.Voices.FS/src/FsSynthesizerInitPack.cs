/*
 * Immutable bundle of DLL and voice names, a support flag and a voice checker.
 */
using Cydevex.Voices.FS.Auth;

namespace Cydevex.Voices.FS;

internal sealed record FsSynthesizerInitPack(
    string Dll,
    string Voice,
    bool Supported,
    FsVoiceChecker Checker);
