/*
 * Produces one Epub3Text per chapter by grouping the book's content under table-of-contents
 * headings and joining each group's text. The content comes from a ContentContentCollection built
 * with the requested ruby mode. Find resolves each heading to a content index, and headings it
 * cannot place are dropped. The content is cut at the sorted indices, and whatever comes before
 * the first heading goes under a null key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.Documents.EPUB3.Book;
using Cydevex.Documents.EPUB3.Content;
using Cydevex.Documents.EPUB3.Navigation;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.EPUB3;

public static class Epub3TextHelper
{
	public static IEnumerable<Epub3Text> GetTextByChapter(this IEpub3Book self, Epub3RubyMode rubyMode)
	{
		foreach (var group in GroupHeadingNavigation(self, rubyMode))
		{
			var title = group.Key;
			var text = group.Select(x => x.Text).JoinString();
			// This drops the leading null-keyed group when it has no visible text, as happens
			// whenever the first heading resolves to index 0. A titled chapter with empty text is
			// still yielded.
			if (title is null && text.IsNullOrWhiteSpace())
				continue;

			// Leading untitled text gets an empty description and a null level.
			var description = title?.Description ?? "";
			yield return new Epub3Text(description, title?.Level, text);
		}
	}

	private static IEnumerable<GroupedContents> GroupHeadingNavigation(
		IEpub3Book self,
		Epub3RubyMode rubyMode)
	{
		var headings = self.NavigationDocument.Toc?.Flatten().ToArray() ?? [];

		var items = new ContentContentCollection(self.Contents, rubyMode);
		return GroupContents(headings, items);
	}

	private static IEnumerable<GroupedContents> GroupContents(
		ReadOnlyMemory<NavigationItem> heading,
		ContentContentCollection items)
	{
		// Headings that resolve to -1 are removed before sorting, so they never split the text.
		// Stable ordering keeps TOC order for headings that share a start index.
		var matching = Matching(heading, items)
			.Where(x => x.Index != -1)
			.OrderBy(x => x.Index)
			.ToArray();

		NavigationItem? previous = null;
		var index = 0;
		for (var i = 0; i < matching.Length; i++)
		{
			var (next, index1) = matching[i];

			// The slice runs from the previous heading's index up to this one. With matches at 0
			// and 4 among 7 items, the slices are [0,0), [0,4) and, at the end, [4,7).
			yield return new GroupedContents(previous, items.All[index..index1]);

			previous = next;
			index = index1;
		}

		yield return new GroupedContents(previous, items.All[index..]);
	}

	private static IEnumerable<(NavigationItem Item, int Index)> Matching(
		ReadOnlyMemory<NavigationItem> heading,
		ContentContentCollection items)
	{
		for (var i = 0; i < heading.Length; i++)
		{
			var index = Find(items, heading.Span[i]);
			yield return (heading.Span[i], index);
		}
	}

	private static int Find(ContentContentCollection items, NavigationItem heading)
	{
		var href = heading.Href;
		if (href is null)
			return -1;

		var p = href.AbsolutePath;
		var s = items.Document(p);
		var (offset, length) = s.GetOffsetAndLength(items.All.Length);
		if (length < 1)
			return -1;

		if (href.Fragment.IsNullOrWhiteSpace())
			return offset;

		for (var i = offset; i < offset + length; i++)
		{
			var text = items.All.Span[i];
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
