/*
 * Horizontal traversal direction for a table, left-to-right or right-to-left, with display names.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Collections.Table;

public enum TableHorizontalOrientation
{
    [EnumDisplayName("左から右")]
    LeftToRight,
    
    [EnumDisplayName("右から左")]
    RightToLeft,
}
