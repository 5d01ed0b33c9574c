namespace Cydevex.Documents.EPUB;

/// <summary>
/// Known EPUB versions.
/// </summary>
public enum EpubVer
{
	/// <summary>
	/// Mark the version as unknown. Please submit a bug report if you see this.
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// EPUB v2
	/// </summary>
	/// <remarks>
	/// https://windows.github.io/ebook-engineering/spec/epub-spec/EPUBinfoPackagedocument.html#packaging-related-requirements
	/// </remarks>
	Ver2 = 2,

	/// <summary>
	/// EPUB v3
	/// </summary>
	Ver3 = 3,
}
