/*
 * Holds the ordered children of a SMIL time container and converts them between AngleSharp
 * elements and XElements. Parse picks the matching type's Parse from each child's local name and
 * falls back to the generic item. ToXml maps each item back in the same order. Flatten walks the
 * tree depth-first, yielding each container before its descendants.
 */
using System.Collections.ObjectModel;
using System.Xml.Linq;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

/// <summary>
/// Collection&lt;T&gt; wraps the passed list rather than copying it, so later changes made through
/// either are visible in both.
/// </summary>
public sealed class SmilSequenceItemCollection(List<ISmilSequenceItem> children) : Collection<ISmilSequenceItem>(children)
{
    public SmilSequenceItemCollection()
        : this([])
    {
    }

    /// <summary>
    /// Recognised items are yielded in order, and par and seq also yield their nested children
    /// right after themselves. For example, a seq holding a par with two audio clips yields seq,
    /// par, audio, audio. An item of any other type hits the default case and is left out.
    /// </summary>
    public IEnumerable<ISmilItem> Flatten()
    {
        foreach (var item in this)
        {
            switch (item)
            {
                case SmilA smilA:
                    yield return smilA;
                    break;
                case SmilAnimation smilAnimation:
                    yield return smilAnimation;
                    break;
                case SmilAudio smilAudio:
                    yield return smilAudio;
                    break;
                case SmilImg smilImg:
                    yield return smilImg;
                    break;
                case SmilPar smilPar:
                    {
                        yield return smilPar;

                        foreach (var child in smilPar.Children.Flatten())
                        {
                            yield return child;
                        }

                        break;
                    }
                case SmilRef smilRef:
                    yield return smilRef;
                    break;
                case SmilSeq smilSeq:
                    {
                        yield return smilSeq;

                        foreach (var child in smilSeq.Children.Flatten())
                        {
                            yield return child;
                        }

                        break;
                    }
                case SmilSequenceItem sequenceItem:
                    yield return sequenceItem;
                    break;
                case SmilSwitch smilSwitch:
                    yield return smilSwitch;
                    break;
                case SmilText smilText:
                    yield return smilText;
                    break;
                case SmilTextStream smilTextStream:
                    yield return smilTextStream;
                    break;
                case SmilVideo smilVideo:
                    yield return smilVideo;
                    break;
                default:
                    break;
            }
        }
    }

    public static SmilSequenceItemCollection Parse(IElement element,
                                                   SmilCompatibility compatibility)
    {
        // Children are parsed eagerly into a new list, so later changes to the source DOM do not
        // affect the collection.
        return new SmilSequenceItemCollection(
            [.. element.Children.Select(e => CreateSequenceItem(e, compatibility))]);
    }

    public IEnumerable<XElement> ToXml(SmilCompatibility compatibility)
    {
        // Deferred: the XElements are built when the result is enumerated, from the collection's
        // contents at that moment.
        return this.Select(x => x.ToXml(compatibility));
    }

    private static ISmilSequenceItem CreateSequenceItem(IElement e, SmilCompatibility compatibility)
    {
        // The match is case-sensitive, so for example "Audio" or "textStream" falls through to the
        // generic item.
        return e.LocalName switch
        {
            "a" => SmilA.Parse(e, compatibility),
            "animation" => SmilAnimation.Parse(e, compatibility),
            "audio" => SmilAudio.Parse(e, compatibility),
            "img" => SmilImg.Parse(e, compatibility),
            "par" => SmilPar.Parse(e, compatibility),
            "ref" => SmilRef.Parse(e, compatibility),
            "seq" => SmilSeq.Parse(e, compatibility),
            "switch" => SmilSwitch.Parse(e, compatibility),
            "text" => SmilText.Parse(e, compatibility),
            "textstream" => SmilTextStream.Parse(e, compatibility),
            "video" => SmilVideo.Parse(e, compatibility),
            _ => SmilSequenceItem.Parse(e, compatibility),
        };
    }
}
