namespace Cydevex.Documents.EPUB3.Navigation;

/// <summary> Represents an EPUB Navigation Document. </summary>
public sealed record EpubNavigationDocument(
	Toc Toc,
	PageList? PageList,
	LandMarks? Landmarks,
	IEnumerable<OptionalNavigation> Optional);
