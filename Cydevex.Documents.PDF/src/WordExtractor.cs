/*
 * Lists the word-extraction choices, each tagged with a display name for presentation.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Documents.PDF
{
    public enum WordExtractor
    {
        [EnumDisplayName("既定")]
        NearestNeighbour,

        [EnumDisplayName("ライブラリ標準")]
        PdfPigDefault,

        [EnumDisplayName("処理なし")]
        DataOrder
    }
}
