/*
 * Parses an OCF container stream as XML and lazily yields each rootfile element that has both
 * full-path and media-type attributes.
 */
using AngleSharp;
using AngleSharp.Xml.Parser;

namespace Cydevex.Documents.EPUB.OCF;
public static class Ocf
{
	public static IEnumerable<OcfRootFile> GetRootFiles(Stream documentStream)
	{
		// Configure AngleSharp to parse XML based on the passed stream
		var config = Configuration.Default.WithXml();
		using var context = BrowsingContext.New(config);

		var parser = new XmlParser(new XmlParserOptions(), context);
		var document = parser.ParseDocument(documentStream);

		// Grab containers
		var container = document.GetElementsByTagName("container").Single();
		var rootFiles = container.GetElementsByTagName("rootfiles").Single();

		foreach (var rootfile in rootFiles.GetElementsByTagName("rootfile"))
		{
			if (rootfile.GetAttribute("full-path") is { } fullPath &&
				rootfile.GetAttribute("media-type") is { } mediaType)
				yield return new OcfRootFile(fullPath, mediaType);
		}
	}
}
