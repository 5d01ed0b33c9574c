/*
 * Splits a SMIL head's meta elements into six well-known values held as properties and a list of
 * every other meta entry, and writes them back as meta elements. Parse routes each meta by its
 * name attribute. ToXml emits the named values first in a fixed order, then the listed entries in
 * collection order. In Daisy2 mode, both Parse and ToXml supply a dc:format value when it is
 * unset.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using AngleSharp.Dom;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.SMIL;

public sealed class SmilMetadataCollection : Collection<SmilMetadata>
{
    public SmilMetadataCollection(IList<SmilMetadata> list) : base(list)
    { }

    public SmilMetadataCollection() : base()
    { }

    public string? DcTitle { get; set; }
    public string? DcIdentifier { get; set; }
    public string? DcFormat { get; set; }
    public string? NccGenerator { get; set; }
    public string? NccTotalElapsedTime { get; set; }
    public string? NccTimeInThisSmil { get; set; }

    public static SmilMetadataCollection Parse(IElement headElement, SmilCompatibility compatibility)
    {
        var smilMetadataCollection = new SmilMetadataCollection();
        // A null head, as SmilDocument.Parse passes when the document has none, yields an empty
        // collection apart from the Daisy2 format default.
        if (headElement != null)
        {
            foreach (var metaElement in headElement.GetElementsByTagName("meta"))
            {
                // Name matching is exact and case-sensitive. A repeated name overwrites the
                // earlier value, and a recognized name without a content attribute is stored as an
                // empty string.
                if (metaElement.GetAttribute("name") == "dc:title")
                    smilMetadataCollection.DcTitle = metaElement.GetAttribute("content") ?? "";
                else if (metaElement.GetAttribute("name") == "dc:identifier")
                    smilMetadataCollection.DcIdentifier = metaElement.GetAttribute("content") ?? "";
                else if (metaElement.GetAttribute("name") == "dc:format")
                    smilMetadataCollection.DcFormat = metaElement.GetAttribute("content") ?? "";
                else if (metaElement.GetAttribute("name") == "ncc:generator")
                    smilMetadataCollection.NccGenerator = metaElement.GetAttribute("content") ?? "";
                else if (metaElement.GetAttribute("name") == "ncc:totalElapsedTime")
                    smilMetadataCollection.NccTotalElapsedTime = metaElement.GetAttribute("content") ?? "";
                else if (metaElement.GetAttribute("name") == "ncc:timeInThisSmil")
                    smilMetadataCollection.NccTimeInThisSmil = metaElement.GetAttribute("content") ?? "";
                else
                    smilMetadataCollection.Add(SmilMetadata.Parse(metaElement, compatibility));
            }
        }
        // For example, a Daisy2 file whose head has no dc:format meta ends up with DcFormat set to
        // "Daisy 2.02".
        if (compatibility == SmilCompatibility.Daisy2 && smilMetadataCollection.DcFormat.IsNullOrWhiteSpace())
            smilMetadataCollection.DcFormat = "Daisy 2.02";
        return smilMetadataCollection;
    }

    public IEnumerable<XElement> ToXml(SmilCompatibility compatibility)
    {
        // A named entry is written only when its property is non-null and passes
        // IsNotNullOrWhiteSpace; otherwise it is skipped and nothing is written in its place.
        if (this.DcTitle != null && this.DcTitle.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "dc:title"), new XAttribute("content", this.DcTitle));
        if (this.DcIdentifier != null && this.DcIdentifier.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "dc:identifier"), new XAttribute("content", this.DcIdentifier));
        // Because this method is an iterator, the default is assigned only when enumeration
        // reaches this point. The assignment then stays on the collection after enumeration ends.
        if (compatibility == SmilCompatibility.Daisy2 && this.DcFormat.IsNullOrWhiteSpace())
            this.DcFormat = "Daisy 2.02";
        if (this.DcFormat != null && this.DcFormat.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "dc:format"), new XAttribute("content", this.DcFormat));
        if (this.NccGenerator != null && this.NccGenerator.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "ncc:generator"), new XAttribute("content", this.NccGenerator));
        if (this.NccTotalElapsedTime != null && this.NccTotalElapsedTime.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "ncc:totalElapsedTime"), new XAttribute("content", this.NccTotalElapsedTime));
        if (this.NccTimeInThisSmil != null && this.NccTimeInThisSmil.IsNotNullOrWhiteSpace())
            yield return new XElement("meta", new XAttribute("name", "ncc:timeInThisSmil"), new XAttribute("content", this.NccTimeInThisSmil));

        // Generic entries follow the named ones, so on output they come after all six named
        // entries, whatever their order in the source head.
        foreach (var meta in this)
            yield return meta.ToXml(compatibility);
    }
}
