/*
 * Holds the parsed NCX parts, and PageList is null when the source has no pageList.
 */
namespace Cydevex.Documents.NCX;

public sealed record NcxDocument(
    NcxDocTitle    DocTitle,
    NcxDocAuthor[] DocAuthor,
    NcxNavMap      NavMap,
    NcxPageList?   PageList,
    NcxNavList[]   NavList);
