/*
 * Contract for media items that can be trimmed by clip-begin and clip-end strings.
 */
namespace Cydevex.Documents.SMIL;

public interface ISmilMediaClip : ISmilItem
{
    string? ClipBegin { get; set; }
    string? ClipEnd { get; set; }
}
