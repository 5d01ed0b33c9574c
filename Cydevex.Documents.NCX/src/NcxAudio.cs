/*
 * Builds an audio clip reference from an audio element, using its src resolved against the
 * element's base URI plus clip start and end times.
 */
using AngleSharp.Dom;

using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.NCX;

public sealed record NcxAudio(
    Uri      Source,
    TimeSpan ClipBegin,
    TimeSpan ClipEnd)
{
    public static NcxAudio? Parse(IElement? audio)
    {
        if (audio is null)
        {
            return null;
        }

        string? src = audio.GetAttribute("src");

        Uri         src1      = new Uri(new Uri(audio.BaseUri!), src);
        // A missing clipBegin or clipEnd is parsed as the text "0".
        TimeSpan    clipBegin = NcxTimeCodeParser.GetDaisy3TimeSpan(audio.GetAttribute("clipBegin") ?? "0");
        TimeSpan    clipEnd   = NcxTimeCodeParser.GetDaisy3TimeSpan(audio.GetAttribute("clipEnd") ?? "0");
        return new NcxAudio(src1, clipBegin, clipEnd);
    }
}
