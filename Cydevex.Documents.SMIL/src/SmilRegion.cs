using AngleSharp.Dom;

namespace Cydevex.Documents.SMIL;

/// <summary>
/// Holds no data. Parse ignores both arguments, and all instances compare equal.
/// </summary>
public sealed record SmilRegion : IRegion
{
  /// <summary>
  /// Parses a Smil region.
  /// </summary>
  /// <param name="element">The element to parse</param>
  /// <param name="compatibility">The Smil compatibility</param>
  /// <returns>The region</returns>
  public static SmilRegion Parse(IElement? element,
                                 SmilCompatibility compatibility) =>
    new SmilRegion();
}
