/*
 * Parses an EPUB navigation document into its TOC, page list, landmarks and remaining nav
 * elements. Each nav is classified in document order by its epub:type attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;

namespace Cydevex.Documents.EPUB3.Navigation;

public static class EpubNavigation
{
	public static EpubNavigationDocument Parse(IHtmlParser parser, Stream stream, Uri baseUri)
	{
		var i = parser.ParseDocument(stream);
		// Setting the base URL lets relative links in the nav resolve against baseUri.
		if (i is Document ii)
			ii.BaseUrl = new Url(baseUri.AbsoluteUri);

		Toc? toc = null;
		PageList? pageList = null;
		LandMarks? landMarks = null;
		var optionalNavigations = new List<OptionalNavigation>();

		foreach (var e in i.GetElementsByTagName("nav"))
		{
			switch (e)
			{
				case { } n when IsTocNav(n):
				{
					// Only the first toc nav is kept. This break leaves the switch, so later ones
					// are neither parsed nor added as optional navigations.
					if (toc is not null)
						break;

					toc = Toc.Parse(n);
					break;
				}

				case { } n when IsPageListNav(n):
				{
					if (pageList is not null)
						break;

					pageList = PageList.Parse(n);
					break;
				}

				case { } n when IsLandmarkNav(n):
				{
					if (landMarks is not null)
						break;

					landMarks = LandMarks.Parse(n);
					break;
				}

				default:
				{
					optionalNavigations.Add(OptionalNavigation.Parse(e));
						break;
				}
			}
		}

		return new EpubNavigationDocument(toc, pageList, landMarks, optionalNavigations);
	}

	/// <summary>
	/// The attribute must equal the value exactly, so a space-separated list such as "toc other"
	/// falls to the default case.
	/// </summary>
	private static bool IsTocNav(IElement nav) => nav.GetAttribute("epub:type") == "toc";
	private static bool IsPageListNav(IElement nav) => nav.GetAttribute("epub:type") == "page-list";
	private static bool IsLandmarkNav(IElement nav) => nav.GetAttribute("epub:type") == "landmarks";
}
