namespace Cydevex.Documents.PDF;

/// <summary>
/// Specifies metadata and rendering options used during PDF text extraction.
/// </summary>
/// <param name="ReadBookmark">Indicates whether document bookmarks (outline entries) should be read and included.</param>
/// <param name="ReadMetadata">Indicates whether document-level metadata such as title, author, or creation info should be read and included.</param>
/// <param name="WordExtractor">Specifies the word extraction strategy to use when parsing PDF text.</param>
/// <param name="TempDirectory">A path to a temporary working directory used during processing. If not set, auto-generated during processing.</param>
public sealed record PdfLoadSetting
{
    /// <summary>
    /// Specifies whether document bookmarks (outline entries) should be extracted and included in the result.
    /// </summary>
    public bool ReadBookmark { get; init; } = true;
    /// <summary>
    /// Specifies whether document-level metadata such as title, author, or creation date should be read and included.
    /// </summary>
    public bool ReadMetadata { get; init; } = true;
    /// <summary>
    /// Specifies the word extractor strategy to be used during text extraction.
    /// Different extractors may apply different segmentation rules.
    /// </summary>
    public WordExtractor WordExtractor { get; init; }
    /// <summary>
    /// Receives a path to the temporary working directory used during processing.
    /// <para>If not specified, the library will automatically generate a temporary subdirectory under the system temporary path (if required).</para>
    /// </summary>
    /// <remarks>
    /// If <see cref="ReadBookmark"/> is set to <see langword="true"/>, this property will be set to a temporary file path used during processing.
    /// </remarks>
    public string? TempDirectory { get; init; } = null;
}
