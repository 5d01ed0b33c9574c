/*
 * Holds a list of alternative layouts; Parse ignores its element and returns a switch with an
 * empty list.
 */
using AngleSharp.Dom;
using Cydevex.Extensions.Text;
using System.Collections.Generic;

namespace Cydevex.Documents.SMIL;

public sealed class SmilLayoutSwitch(List<SmilLayout> layouts)
{
    public SmilLayoutSwitch() : this([])
    { }

    public List<SmilLayout> Layouts { get; } = layouts;

    public static SmilLayoutSwitch Parse(IElement element, SmilCompatibility compatibility) => new();
}
