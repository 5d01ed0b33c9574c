/*
 * Holds the head children of an NCC document: an optional title, metadata keyed by a recognised
 * Daisy2NccMetadata name, and a list for all other metadata. Parse and Add route items the same
 * way. The first meta with a recognised name is keyed, and later ones with that name fall into
 * OtherMetadata. Enumeration, and so ToXhtml, yields the title first, then the other metadata,
 * then the keyed metadata.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Cydevex.Documents.DAISY2.Xhtml;
using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed class NccHeadItemCollection() : IEnumerable<INccHeadChild>
{
    /// <summary>
    /// Holds at most one entry per recognised name, and the first one added wins.
    /// </summary>
    public Dictionary<Daisy2NccMetadata, NccMeta> KnownMetadata { get; } = new ();

    public List<NccMeta> OtherMetadata { get; } = new ();

    public NccTitle? Title { get; set; }

    /// <summary>
    /// Keyed metadata follows Dictionary enumeration order, which is not guaranteed to match
    /// insertion order.
    /// </summary>
    public IEnumerator<INccHeadChild> GetEnumerator()
    {
        if (Title is not null)
        {
            yield return Title;
        }

        foreach (NccMeta metadataElement in OtherMetadata)
        {
            yield return metadataElement;
        }

        foreach (KeyValuePair<Daisy2NccMetadata,NccMeta> nccMetadata in KnownMetadata)
        {
            yield return nccMetadata.Value;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(INccHeadChild child)
    {
        switch (child)
        {
            case NccTitle title: Title = title; break;
            // A second title replaces the first. A recognised name that is already present goes to
            // the other metadata, as in Parse.
            case NccMeta meta: if (meta.Name is not null && MetadataAttributeAccessor<Daisy2NccMetadata>.Find(meta.Name) is {} name){ if (!KnownMetadata.TryAdd(name,meta)) { OtherMetadata.Add(meta); } } else { OtherMetadata.Add(meta); } break;
        }
    }

    /// <summary>
    /// Each child is cast to IXhtmlSerializer, so a child that does not implement it makes the cast
    /// throw InvalidCastException during enumeration.
    /// </summary>
    public IEnumerable<XElement> ToXhtml() => this.Select(x => ((IXhtmlSerializer)x).ToXhtml());

    public static NccHeadItemCollection Parse(IHtmlHeadElement? htmlHead)
    {
        NccHeadItemCollection result = new();

        // A document without a head parses to an empty collection rather than failing.
        if (htmlHead is null)
        {
            return result;
        }

        // Children are matched by local name only, and elements that are neither title nor meta
        // are dropped.
        foreach (IElement child in htmlHead.Children)
        {
            if (child.LocalName == XhtmlTagNames.Title.LocalName)
            {
                // A later title element replaces an earlier one.
                result.Title = NccTitle.Parse(child);
            }
            else if (child.LocalName == XhtmlTagNames.Meta.LocalName)
            {
                NccMeta metadata = NccMeta.Parse(child);

                // For example, two metas named with the same recognised name give one keyed entry
                // for the first and an OtherMetadata entry for the second.
                if (metadata.Name is not null && MetadataAttributeAccessor<Daisy2NccMetadata>.Find(metadata.Name) is {} name)
                {
                    if (!result.KnownMetadata.TryAdd(name, metadata))
                    {
                        result.OtherMetadata.Add(metadata);
                    }
                }
                else
                {
                    result.OtherMetadata.Add(metadata);
                }
            }
        }

        return result;
    }
}
