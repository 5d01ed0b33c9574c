/*
 * Ways to advance a 2D position: move to the next line, with or without looping, or loop within
 * the same line.
 */
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Collections.Bidimensional;

public enum Position2DMoveStrategy
{
    [EnumDisplayName("次の行に移動")]
    ChangeLine,
    
    [EnumDisplayName("次の行に移動ループあり")]
    ChangeLineLoop,

    [EnumDisplayName("同じ行でループ")]
    // ReSharper disable once IdentifierTypo
    KeepLine,
}
