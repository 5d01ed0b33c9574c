/*
 * Reads a spine itemref into its manifest id and an auxiliary flag.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.OPF;

public sealed record OpfSpineItem(string IdRef, bool Auxiliary = false)
{
  public static OpfSpineItem Parse(IElement element)
  {
    var idRef = element.GetAttribute("idref");
    // Only linear="no" sets the flag; absent or other values give false.
    var auxiliary = element.GetAttribute("linear") == "no";
    return new(idRef!, auxiliary);
  }
}
