/*
 * Pairs a container root file with the version detected for it.
 */
using Cydevex.Documents.EPUB.OCF;

namespace Cydevex.Documents.EPUB;

public sealed record EpubInfo(OcfRootFile RootFile, EpubVer Version);
