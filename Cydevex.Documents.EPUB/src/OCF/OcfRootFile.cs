/*
 * Holds one root file's archive path and declared media type.
 */
namespace Cydevex.Documents.EPUB.OCF;

public sealed record OcfRootFile(string FullPath, string MediaType);
