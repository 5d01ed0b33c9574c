/*
 * Groups a synthesizer's loaded DLL, wrappers, voices and status with the settings it was created
 * from.
 */
using Cydevex.Voices.FS.Interop;
using Cydevex.Voices.FS.Voice;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Voices.FS;

internal sealed record FsSynthesizerInstancePack(
    FsDll Dll,
    IReadOnlyList<FsWrapper> Wrappers,
    IReadOnlyList<FsVoice> Voices,
    string Status,
    FsSynthesizerInitPack FsSynthesizerInitPack)
{
    public bool IsOk()
    {
        // Healthy only when the DLL is present and there is exactly one wrapper per template that
        // the settings' checker yields.
        return Dll is not null
               && Wrappers.Count ==
               FsVoiceFactory.GetTemplates(FsSynthesizerInitPack.Checker).Count();
    }
}
