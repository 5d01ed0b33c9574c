/*
 * Splits a book's content elements into chapters keyed by table-of-contents headings. Find
 * resolves each heading to an element index, and headings it cannot place are dropped. items.All
 * is then cut at the remaining indices in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using Cydevex.Documents.EPUB3.Book;
using Cydevex.Documents.EPUB3.Content;
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.EPUB3;

/// <summary>
/// <see cref="IEpub3Book"/>のヘルパークラスです。
/// </summary>
public static class Epub3Helper
{
	/// <summary>
	/// <see cref="IEpub3Book"/>の<see cref="NavigationItem.Href"/>をもとに<see cref="IEpub3Book.Contents"/>をネストしたリストにします。
	/// </summary>
	/// <param name="self"><see cref="IEpub3Book"/></param>
	/// <returns>ネストした<see cref="IEpub3Book.Contents"/></returns>
	public static IEnumerable<GroupedElements> GroupHeadingNavigation(this IEpub3Book self)
	{
		// With no TOC the heading array is empty, so the single yielded group holds all contents
		// under a null key.
		var headings = self.NavigationDocument.Toc?.Flatten().ToArray() ?? [];

		var items = new ContentElementCollection(self.Contents);
		return GroupContents(headings, items);
	}

	private static IEnumerable<GroupedElements> GroupContents(
		ReadOnlyMemory<NavigationItem> heading,
		ContentElementCollection items)
	{
		var matching = Matching(heading, items)
			.Where(x => x.Index != -1)
			.OrderBy(x => x.Index)
			.ToArray();

		NavigationItem? previous = null;
		var index = 0;
		for (var i = 0; i < matching.Length; i++)
		{
			var (next, index1) = matching[i];

			// Each slice ends where the next heading starts, so the first group, keyed null, holds
			// the content before any heading. With matches at 0 and 5 among 9 items, the groups
			// are null:[0,0), h0:[0,5) and h1:[5,9).
			yield return new GroupedElements(previous, items.All[index..index1]);

			previous = next;
			index = index1;
		}

		yield return new GroupedElements(previous, items.All[index..]);
	}

	private static IEnumerable<(NavigationItem Item, int Index)> Matching(
		ReadOnlyMemory<NavigationItem> heading,
		ContentElementCollection items)
	{
		for (var i = 0; i < heading.Length; i++)
		{
			var index = Find(items, heading.Span[i]);
			yield return (heading.Span[i], index);
		}
	}

	private static int Find(ContentElementCollection items, NavigationItem heading)
	{
		var href = heading.Href;
		if (href is null)
			return -1;

		var p = href.AbsolutePath;
		var s = items.Document(p);
		// This is the document's span within items.All. An empty span means the path yields no
		// elements, so the heading cannot be placed.
		var (offset, length) = s.GetOffsetAndLength(items.All.Length);
		if (length < 1)
			return -1;

		if (href.Fragment.IsNullOrWhiteSpace())
			return offset;

		for (var i = offset; i < offset + length; i++)
		{
			var text = items.All.Span[i];
			// A fragment is compared, without its '#', only against ids inside this document's
			// span, so an id in another document is never found.
			if (text.Id is not null)
			{
				var old = href.Fragment.TrimStart('#');
				if (text.Id == old)
					return i;
			}
		}

		return -1;
	}
}
