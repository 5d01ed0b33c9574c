/*
 * Holds a region given as CSS text, stored unchanged in Region.
 */
using AngleSharp.Dom;
using Cydevex.Extensions;

namespace Cydevex.Documents.SMIL;

public sealed record SmilRegionCss : IRegion
{
  public SmilRegionCss(string? css)
  {
    Region = css;
  }

  public string? Region { get; set; }
}
