/*
 * Builds a table of contents from a nav element. The description is the trimmed text of the first
 * heading or hgroup child, and the items are the li children of the first ol child, each parsed by
 * NavigationItem.Parse with a second argument of 0.
 */
using AngleSharp.Dom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.EPUB3.Navigation
{
    public sealed record Toc(string Description, IEnumerable<NavigationItem> Items)
    {
        internal static Toc Parse(IElement e)
        {
            var descElement = new[]
            {
                "h1", "h2", "h3", "h4", "h5", "h6", "hgroup"
            };
            var d = e.Children.FirstOrDefault(x => descElement.Contains(x.LocalName))?.TextContent.Trim() ?? "";
            var ol = e.Children.FirstOrDefault(x => x.LocalName == "ol");
            // With no ol child, the result keeps its description but has no items.
            if (ol == null) return new Toc(d, Array.Empty<NavigationItem>());
            var nav_li = ol.Children.Where(x => x.LocalName == "li");
            return new Toc(d, nav_li.Select(x => NavigationItem.Parse(x, 0)).ToArray());
        }

        public IEnumerable<NavigationItem> Flatten()
        {
            foreach (var item in Items)
            {
                // Each top-level item comes before whatever its Descendents returns, then the next
                // top-level item follows.
                yield return item;
                foreach (var x in item.Descendents())
                {
                    yield return x;
                }
            }
        }
    }

}
