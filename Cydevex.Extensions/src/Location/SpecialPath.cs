/*
 * Stores a path as a SpecialDirectory base plus a relative part, serialized to JSON with the base
 * written as its enum name. The full Path is rebuilt on each read from the matching Directories
 * property. Absolute paths are split by matching them against every base folder, longest first, so
 * the most specific base wins.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;
using static System.Environment;

namespace Cydevex.Extensions.Location;

public sealed record SpecialPath
{
    public SpecialPath(string path)
    {
        var result = Parse(path);
        SpecialFileBase = result.Item1;
        RelativePath = result.Item2;
    }

    /// <summary>
    /// The folder kind is not stored; the combined path is re-parsed into the closest
    /// SpecialDirectory base.
    /// </summary>
    public SpecialPath(SpecialFolder specialFolder, string relativePath = "")
    {
        var result = Parse(specialFolder, relativePath);
        SpecialFileBase = result.Item1;
        RelativePath = result.Item2;
    }

    public SpecialPath(SpecialDirectory specialFileBase = SpecialDirectory.None, string relativePath = "")
    {
        SpecialFileBase = specialFileBase;
        RelativePath = relativePath;
    }

    public SpecialPath() { }

    [JsonInclude]
    [JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<SpecialDirectory>))]
    public SpecialDirectory SpecialFileBase { get; init; }

    [JsonInclude]
    public string RelativePath { get; init; } = "";

    [JsonIgnore]
    public string Path => System.IO.Path.Combine(Get(SpecialFileBase), RelativePath);

    /// <summary>
    /// Each base paired with its resolved folder, ordered by length descending, with ties going to
    /// the lower enum value. It is built once on first use, and building it reads every Directories
    /// property, including those passed through EnsureExists.
    /// </summary>
    static (SpecialDirectory, string)[] All { get; } = Enum.GetValues<SpecialDirectory>()
            .Select(sp => (sp, Get(sp)))
            .OrderByDescending(vt => vt.Item2.Length)
            .ThenBy(vt => vt.Item1)
            .ToArray();

    static (SpecialDirectory, string) Parse(string path)
    {
        foreach (var (sp, pathString) in All)
        {
            // Empty folder strings sort last, so reaching an empty one or None means every
            // remaining candidate is empty too, and the loop stops.
            if (pathString.IsNullOrWhiteSpace() || sp == SpecialDirectory.None) break;
            if (PathHelper.Contains(pathString, path))
            {
                // For example, a file under ...\Roaming\<Company>\<Application> matches
                // UserRoamingApplication before UserRoaming, leaving only the file name as the
                // relative part.
                var rel = System.IO.Path.GetRelativePath(pathString, path);
                return (sp, rel);
            }
        }
        // No base contains the path, so it is kept whole with None; Path then combines an empty
        // base with it and returns it unchanged.
        return (SpecialDirectory.None, path);
    }

    static (SpecialDirectory, string) Parse(SpecialFolder specialFolder, string relativePath = "")
        => Parse(System.IO.Path.Combine(GetFolderPath(specialFolder), relativePath));

    static string Get(SpecialDirectory specialFileBase) => specialFileBase switch
    {
        SpecialDirectory.None => string.Empty,
        SpecialDirectory.Application => Directories.App,
        SpecialDirectory.UserRoaming => Directories.UserRoaming,
        SpecialDirectory.UserLocal => Directories.UserLocal,
        SpecialDirectory.UserTemp => Directories.UserTemp,
        SpecialDirectory.UserProfile => Directories.UserProfile,
        SpecialDirectory.UserRoamingApplication => Directories.UserAppRoaming,
        SpecialDirectory.UserLocalApplication => Directories.UserAppLocal,
        SpecialDirectory.UserTempApplication => Directories.UserAppTemp,
        SpecialDirectory.UserProfileApplication => Directories.UserProfileApp,
        _ => string.Empty
    };
}
