/*
 * Locates the engine DLL and the voice-data directory, either under one given folder or across the
 * app, local and roaming default folders, and copies the found paths into an engine config. Each
 * search walks at most three subdirectory levels and takes the first match. SearchFiles changes
 * the config only when both a DLL and a voice directory are found and pass IsValidDll and
 * IsValidDirectory. Otherwise it returns the config as passed in.
 */
using System.Diagnostics;
using System.IO.Enumeration;
using Cydevex.Extensions.Location;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.Voices.HitVoice.V3;

public static class HitVoiceV3Files
{
    private const string DllFileName = "HitVoice.dll";

    public static bool IsV3Dll(string path)
    {
        if (!File.Exists(path))
        {
            return false;
        }

        if (!Path.GetFileName(path).Equals(DllFileName, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        var version = FileVersionInfo.GetVersionInfo(path);
        // A DLL counts as the engine only if it is named HitVoice.dll, in any letter case, and its
        // product minor version is 3.
        return version.ProductMinorPart is 3;
    }

    public static string? FindV3Dll(string searchBase)
    {
        if (!Directory.Exists(searchBase))
        {
            return null;
        }

        var options = new EnumerationOptions
        {
            MatchType = MatchType.Simple, ReturnSpecialDirectories = false,
            RecurseSubdirectories = true, MaxRecursionDepth = 3,
        };

        // ReSharper disable once LoopCanBePartlyConvertedToQuery
        foreach (var file in Directory.EnumerateFiles(searchBase, "*.dll", options))
        {
            if (IsV3Dll(file))
            {
                return file;
            }
        }

        return null;
    }

    public static string? FindV3VoiceDir(string searchBase,
        HitVoiceV3UseMode mode)
    {
        if (!Directory.Exists(searchBase))
        {
            return null;
        }

        if (mode is HitVoiceV3UseMode.Off)
        {
            return null;
        }

        var temps = HitVoiceV3Infos.GetTemplates(mode).ToList();
        var options = new EnumerationOptions
        {
            MatchType = MatchType.Simple, ReturnSpecialDirectories = false,
            RecurseSubdirectories = true, MaxRecursionDepth = 3,
        };
        // A directory is picked from any .dat file whose name matches one template for the mode,
        // ignoring case, so the directory may still lack other required files, which
        // IsValidDirectory checks later. For Use2, a folder holding only hvf22k.dat is returned
        // here but fails validation because hvm22k.dat is missing.
        var files = Directory
            .EnumerateFiles(searchBase, "*.dat", options)
            .Where(x => temps.Any(y => string.Equals(y.FileName, Path.GetFileName(x),
                StringComparison.InvariantCultureIgnoreCase)))
            .ToList();
        if (files.IsEmpty())
        {
            return null;
        }

        var dir = files.Select(Path.GetDirectoryName).FirstOrDefault(x => x != null);
        if (dir is null)
        {
            return null;
        }

        return dir;
    }


    /// <summary>
    /// Templates for a mode other than Use10 or Use2 are empty, so for such a mode any existing
    /// directory passes.
    /// </summary>
    public static bool IsValidDirectory(string file, HitVoiceV3UseMode mode)
    {
        return Directory.Exists(file) && HitVoiceV3Infos.GetTemplates(mode)
            .All(x => File.Exists(Path.Combine(file, x.FileName)));
    }

    public static bool IsValidDll(string file)
    {
        return File.Exists(file) && IsV3Dll(file);
    }

    /// <summary>
    /// Unlike the overload below, this searches only baseFolder; if that folder is missing, the
    /// config comes back unchanged.
    /// </summary>
    public static HitVoiceV3EngineConfig SearchFiles(
        HitVoiceV3EngineConfig config,
        string baseFolder,
        HitVoiceV3UseMode mode)
    {
        var dll = FindDll(baseFolder);
        if (dll is not null)
        {
            var voice = FindVoice(baseFolder, mode);
            if (voice is not null && IsValidDll(dll) && IsValidDirectory(voice, mode))
            {
                return config with
                {
                    V3DllPath = new SpecialPath(dll),
                    V3VoicePath = new SpecialPath(voice),
                };
            }
        }

        return config;
    }

    public static HitVoiceV3EngineConfig SearchFiles(HitVoiceV3EngineConfig config,
        HitVoiceV3UseMode mode)
    {
        var dll = FindDll();
        if (dll is not null)
        {
            var voice = FindVoice(null, mode);
            if (voice is not null && IsValidDll(dll) && IsValidDirectory(voice, mode))
            {
                return config with
                {
                    V3DllPath = new SpecialPath(dll),
                    V3VoicePath = new SpecialPath(voice),
                };
            }
        }

        return config;
    }

    public static string? FindDll(string? baseDirectory = null)
    {
        if (baseDirectory is not null)
        {
            if (Directory.Exists(baseDirectory))
            {
                return FindV3Dll(baseDirectory);
            }

            return null;
        }

        // Folders are tried lazily in order, and the search stops at the first folder that yields
        // a DLL. FindVoice searches on its own, so the DLL and the voice directory may come from
        // different default folders.
        return GetDefaultFolders().Select(FindV3Dll).OfType<string>().FirstOrDefault();
    }

    public static string? FindVoice(string? baseDirectory, HitVoiceV3UseMode mode)
    {
        if (baseDirectory is not null)
        {
            if (Directory.Exists(baseDirectory))
            {
                return FindV3VoiceDir(baseDirectory, mode);
            }

            return null;
        }

        return GetDefaultFolders()
            .Select(s => FindV3VoiceDir(s, mode))
            .OfType<string>()
            .FirstOrDefault();
    }

    private static IEnumerable<string> GetDefaultFolders()
    {
        yield return Directories.App;
        yield return Directories.UserAppLocal;
        yield return Directories.UserAppRoaming;
    }
}
