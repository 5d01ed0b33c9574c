/*
 * Turns a clip's begin and end strings into TimeSpan values through SmilTimeCount; blank gives
 * null.
 */
namespace Cydevex.Documents.SMIL.Ver1;

public static class SmilMediaClipHelper
{
    public static TimeSpan? ClipBegin(this ISmilMediaClip self) => SmilTimeCount.GetDaisy2TimeSpan(self.ClipBegin);
    public static TimeSpan? ClipEnd(this ISmilMediaClip self) => SmilTimeCount.GetDaisy2TimeSpan(self.ClipEnd);
}
