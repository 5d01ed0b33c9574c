/*
 * Holds the children of a time container and builds them from a parsed DOM element by mapping each
 * child element to a typed item by its local name. Flatten walks the tree back out, expanding
 * nested par and seq containers so callers get the leaf items in document order. The two halves
 * meet through SmilPar and SmilSeq, whose own Parse methods call back into this collection for
 * their children.
 */
using System.Collections.ObjectModel;
using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

public sealed class SmilParallelItemCollection : Collection<ISmilParallelItem>
{
    public SmilParallelItemCollection(List<ISmilParallelItem> list) : base(list)
    {
    }
    public SmilParallelItemCollection()
    {
    }

    /// <summary>
    /// Flattens the SMIL file to only contain unique items (no par,seq etc).
    /// </summary>
    public IEnumerable<ISmilItem> Flatten()
    {
        foreach (ISmilParallelItem item in this)
        {
            // Recursion goes depth-first, and the par and seq containers are never yielded
            // themselves, only their contents. For example, par(audio, seq(text, img)) yields
            // audio, text, img. A switch is yielded whole and is not expanded.
            switch (item)
            {
                case SmilA a:
                    yield return a;
                    break;
                case SmilAnimation animation:
                    yield return animation;
                    break;
                case SmilAudio audio:
                    yield return audio;
                    break;
                case SmilImg img:
                    yield return img;
                    break;
                case SmilPar par:
                    foreach (ISmilItem parItem in par.Children.Flatten()) yield return parItem;
                    break;
                case SmilRef r:
                    yield return r;
                    break;
                case SmilSeq seq:
                    foreach (ISmilItem seqItem in seq.Children.Flatten()) yield return seqItem;
                    break;
                case SmilParallelItem spi:
                    yield return spi;
                    break;
                case SmilSwitch @switch:
                    yield return @switch;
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
            }
        }
    }

    public static SmilParallelItemCollection Parse(IElement element, SmilCompatibility compatibility)
    {
        // AngleSharp's Children holds element nodes only, so text and comments between tags are
        // skipped, and element order is kept.
        List<ISmilParallelItem> list = element.Children.Select(e => CreateParallelItem(e, compatibility)).ToList();
        SmilParallelItemCollection collection = new(list);
        return collection;
    }
    private static ISmilParallelItem CreateParallelItem(IElement e, SmilCompatibility compatibility)
    {
        // Matching is exact and case-sensitive on the local name. Any other name falls back to
        // SmilParallelItem, so an unknown child still becomes an item.
        return e.LocalName switch
        {
            "par" => SmilPar.Parse(e, compatibility),
            "seq" => SmilSeq.Parse(e, compatibility),
            "audio" => SmilAudio.Parse(e, compatibility),
            "video" => SmilVideo.Parse(e, compatibility),
            "text" => SmilText.Parse(e, compatibility),
            "img" => SmilImg.Parse(e, compatibility),
            "animation" => SmilAnimation.Parse(e, compatibility),
            "textstream" => SmilTextStream.Parse(e, compatibility),
            "ref" => SmilRef.Parse(e, compatibility),
            "switch" => SmilSwitch.Parse(e, compatibility),
            "a" => SmilA.Parse(e, compatibility),
            _ => SmilParallelItem.Parse(e, compatibility)
        };
    }
}
