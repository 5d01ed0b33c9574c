/*
 * Selects whether table traversal goes horizontally first or vertically first.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Collections.Table;

public enum TableOrientationPriority
{
    [EnumDisplayName("横方向優先")]
    HorizontalFirst,
    
    [EnumDisplayName("縦方向優先")]
    VerticalFirst,
}
