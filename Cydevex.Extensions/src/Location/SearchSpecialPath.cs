/*
 * Searches a relative path under an ordered list of special directories and returns the first one
 * whose combined path exists, or null when none does. An empty source list also yields null.
 */
using System.IO;
using Cydevex.Extensions.IO;

namespace Cydevex.Extensions.Location;

public sealed record SearchSpecialPath(string RelativePath, params SpecialDirectory[] Source)
{
    static readonly SpecialDirectory[] defaultSource =
    {
        SpecialDirectory.Application,
        SpecialDirectory.UserRoamingApplication,
        SpecialDirectory.UserLocalApplication,
        SpecialDirectory.UserProfileApplication
    };

    /// <summary>
    /// With only a relative path, the search tries the application folder first, then the roaming,
    /// local and profile application folders.
    /// </summary>
    public SearchSpecialPath(string relativePath) : this(relativePath, defaultSource) { }
    
    public SpecialPath? GetPath()
    {
        foreach (var r in Source)
        {
            // None has no base folder, so it is skipped.
            if(r == SpecialDirectory.None) continue;
            var sp = new SpecialPath(r, RelativePath);
            if (PathHelper.Exist(sp.Path)) return sp;
        }
        return null;
    }
}
