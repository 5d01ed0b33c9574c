/*
 * Resolves per-user and application folders from the environment's special folders and the temp
 * path, returning them as DirectoryPath values. The application-specific folders append a company
 * and an application segment from ApplicationInfo and pass the result through EnsureExists; the
 * plain user folders do not. Each property recomputes its path on every read, so nothing is cached
 * here.
 */
using System.IO;
using Cydevex.Extensions.Diagnostics;
using Cydevex.Extensions.IO;
using static System.Environment;

namespace Cydevex.Extensions.Location;

public static class Directories
{
    /// <summary>
    /// A null company or title falls back to these fixed names, so the combined paths still get two
    /// segments.
    /// </summary>
    private static string CompanyName => ApplicationInfo.Company ?? "Company";
    private static string ApplicationName => ApplicationInfo.Title ?? "Application";

    /// <summary>
    /// GetFolderPath returns a string, which converts implicitly to DirectoryPath.
    /// </summary>
    public static DirectoryPath UserRoaming => GetFolderPath(SpecialFolder.ApplicationData);
    public static DirectoryPath UserLocal => GetFolderPath(SpecialFolder.LocalApplicationData);
    public static DirectoryPath UserTemp => Path.GetTempPath();
    public static DirectoryPath UserProfile => GetFolderPath(SpecialFolder.UserProfile);
    public static DirectoryPath UserDesktop => GetFolderPath(SpecialFolder.DesktopDirectory);

    /// <summary>
    /// The executable's directory, passed through EnsureExists like the per-application folders
    /// below.
    /// </summary>
    public static DirectoryPath App => ApplicationInfo.ExeDirectory.EnsureExists();

    //"C:\Users\<user>\AppData\Roaming\<Company>\<Application>"
    public static DirectoryPath UserAppRoaming => PathHelper
        .AsDirectoryPath(Path.Combine(GetFolderPath(SpecialFolder.ApplicationData), CompanyName,
            ApplicationName))
        .EnsureExists();

    //"C:\Users\<user>\AppData\Local\<Company>\<Application>"
    public static DirectoryPath UserAppLocal => PathHelper
        .AsDirectoryPath(Path.Combine(GetFolderPath(SpecialFolder.LocalApplicationData), CompanyName,
            ApplicationName))
        .EnsureExists();

    //"C:\Users\<user>\AppData\Local\Temp\<Company>\<Application>"
    public static DirectoryPath UserAppTemp =>
        PathHelper.AsDirectoryPath(Path.Combine(Path.GetTempPath(), CompanyName, ApplicationName))
            .EnsureExists();

    //"C:\Users\<user>\<Company>\<Application>"
    public static DirectoryPath UserProfileApp => PathHelper
        .AsDirectoryPath(Path.Combine(GetFolderPath(SpecialFolder.UserProfile), CompanyName, ApplicationName))
        .EnsureExists();
}
