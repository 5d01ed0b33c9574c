/*
 * Vertical traversal direction for a table: top-to-bottom or bottom-to-top.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Collections.Table;

public enum TableVerticalOrientation
{
    [EnumDisplayName("上から下")]
    TopToBottom,
    
    [EnumDisplayName("下から上")]
    BottomToTop,
}
