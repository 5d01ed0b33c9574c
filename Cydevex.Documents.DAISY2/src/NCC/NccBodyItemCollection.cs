/*
 * Turns the direct children of an NCC body into navigation entries, in document order, and
 * serializes them back to XHTML one element per entry.
 */
using AngleSharp.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Dom;
using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.NCC;

public sealed class NccBodyItemCollection : System.Collections.ObjectModel.Collection<INccNavigation>
{
    public IEnumerable<XElement> ToXhtml() =>
    this.Select(x => x.ToXhtml());


    public static NccBodyItemCollection Parse(IHtmlElement htmlBody)
    {
        NccBodyItemCollection items = [];

        // A null body yields an empty collection rather than an exception.
        if (htmlBody is null)
        {
            return items;
        }

        var bodyItems = htmlBody.Children;

        foreach (var item in bodyItems)
        {
            // Arms are tried top to bottom. A span that is neither paging nor optional content
            // falls to null and is skipped, as are elements of any other kind.
            INccNavigation? ni = item switch
            {
                IHtmlHeadingElement hh => NccHeading.Parse(hh),
                IHtmlSpanElement hs when NccPaging.IsPaging(hs) => NccPaging.Parse(hs),
                IHtmlSpanElement hs when NccOptionalContent.IsOptionalContent(hs) => NccOptionalContent.Parse(hs),
                IHtmlDivElement hd => NccBlock.Parse(hd),
                _ => null
            };

            if (ni is not null)
            {
                items.Add(ni);
            }
        }

        return items;
    }
}
