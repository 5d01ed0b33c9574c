using AngleSharp.Dom;

namespace Cydevex.Documents.EPUB3.Navigation;

/// <summary> Represents a navigation landmarks. </summary>
/// <param name="Description">A description.</param>
/// <param name="Items">A list of a navigation item.</param>
/// <seealso href="https://w3c.github.io/epub-specs/epub33/core/#sec-landmarks">Landmarks (Machine-readable)</seealso>
public sealed record LandMarks(string Description, IEnumerable<NavigationItem> Items)
{
	internal static LandMarks Parse(IElement e)
	{
		string[] descElement = ["h1", "h2", "h3", "h4", "h5", "h6", "hgroup"];

		// Only the first heading among direct children counts; an hgroup contributes all its text,
		// and no heading gives an empty string.
		var desc = e.Children.FirstOrDefault(x => descElement.Contains(x.LocalName))?.TextContent.Trim() ?? "";
		var ol = e.Children.FirstOrDefault(x => x.LocalName == "ol");

		// A missing ol yields an empty item list rather than null.
		if (ol is null) return new LandMarks(desc, Array.Empty<NavigationItem>());

		// Only direct li children become items, all at level 0.
		var li = ol.Children.Where(x => x.LocalName == "li");
		return new LandMarks(desc, li.Select(x => NavigationItem.Parse(x, 0)).ToArray());
	}
}

/// <summary> Represents a item of navigation object. </summary>
/// <param name="Description">A description.</param>
/// <param name="Level">A item of level.</param>
/// <param name="Href">A link to this item.</param>
/// <param name="Children">A children of this item.</param>
/// <seealso href="https://w3c.github.io/epub-specs/epub33/core/#sec-nav-content">Navigation Content</seealso>
public sealed record NavigationItem(string Description, int? Level, Uri? Href, IEnumerable<NavigationItem> Children)
{
	internal static NavigationItem Parse(IElement li, int level)
	{
		string[] descElement = ["h1", "h2", "h3", "h4", "h5", "h6", "hgroup"];

		var desc = li.Children.FirstOrDefault(x => descElement.Contains(x.LocalName))?.TextContent.Trim();
		var span = li.Children.FirstOrDefault(x => x.LocalName == "span");
		var a = li.Children.FirstOrDefault(x => x.LocalName == "a");
		var ol = li.Children.FirstOrDefault(x => x.LocalName == "ol");

		// A span label takes precedence over the link text; with neither, the description stays
		// null.
		var description = span?.TextContent.Trim() ?? a?.TextContent.Trim();
		// A relative href is resolved against the item's base URI, so "ch2.xhtml#p4" in a nav file
		// points to the file ch2.xhtml in the same folder, with fragment p4. Items without an a
		// element get a null Href.
		var href = a?.GetAttribute("href") is { } ha ? new Uri(new Uri(li.BaseUri), ha) : null;

		if (ol is null) return new NavigationItem(description, level, href, Array.Empty<NavigationItem>());

		var nol = ol.Children.Where(x => x.LocalName == "li");
		// Top-level items are level 0 and each nested ol adds one, so an entry two lists deep is
		// level 2.
		var nextLevel = level + 1;
		var r = nol.Select(c => Parse(c, nextLevel)).ToArray();
		return new NavigationItem(description, level, href, r);
	}

	/// <summary>Returns a descendent items.</summary>
	public IEnumerable<NavigationItem> Descendents()
	{
		// Pre-order and lazy: each child comes before its own subtree, and this item itself is
		// never included.
		foreach (var childItem in Children)
		{
			yield return childItem;

			foreach (var navigationItem in childItem.Descendents())
				yield return navigationItem;
		}
	}
}

/// <summary> Represents a optional navigation described in spec. </summary>
/// <param name="Description">A description.</param>
/// <param name="Items">A list of a navigation item.</param>
/// <seealso href="https://w3c.github.io/epub-specs/epub33/core/#sec-optional-name">Optional Navigation</seealso>
public sealed record OptionalNavigation(string Description, IEnumerable<NavigationItem> Items)
{
	internal static OptionalNavigation Parse(IElement e)
	{
		string[] descElement = ["h1", "h2", "h3", "h4", "h5", "h6", "hgroup"];

		var desc = e.Children.FirstOrDefault(x => descElement.Contains(x.LocalName))?.TextContent.Trim() ?? "";
		var ol = e.Children.FirstOrDefault(x => x.LocalName == "ol");

		if (ol is null) return new OptionalNavigation(desc, Array.Empty<NavigationItem>());

		var li = ol.Children.Where(x => x.LocalName == "li");
		return new OptionalNavigation(desc, li.Select(x => NavigationItem.Parse(x, 0)).ToArray());
	}
}

/// <summary> Present a Page List. </summary>
/// <param name="Description">A description.</param>
/// <param name="Items">A list of a navigation item.</param>
/// <seealso href="https://www.w3.org/publishing/epub3/epub-packages.html#sec-package-nav-def-pagelist">Page List (and associated Package Document metadata)</seealso>
public sealed record PageList(string Description, IEnumerable<NavigationItem> Items)
{
	internal static PageList Parse(IElement e)
	{
		string[] descElement = ["h1", "h2", "h3", "h4", "h5", "h6", "hgroup"];

		var desc = e.Children.FirstOrDefault(x => descElement.Contains(x.LocalName))?.TextContent.Trim() ?? "";
		var ol = e.Children.FirstOrDefault(x => x.LocalName == "ol");

		if (ol is null) return new PageList(desc, Array.Empty<NavigationItem>());

		var li = ol.Children.Where(x => x.LocalName == "li");
		return new PageList(desc, li.Select(x => NavigationItem.Parse(x, 0)).ToArray());
	}
}
