/*
 * Finds the version-4 library DLL and its voice data folder on disk and writes both into an engine
 * config. A DLL qualifies when its file name is HitVoice.dll, ignoring case, and its file version
 * has minor part 4; a voice folder is the directory of the first .pcx file whose name matches a
 * template for the chosen mode. Searches go at most three directory levels below a start folder,
 * either a given one or, in order, the app, local and roaming app-data folders. SearchFiles
 * changes the config only when both a DLL and a complete voice folder are found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cydevex.Extensions.Location;
using Cydevex.Voices.HitVoice.Settings;
using static Cydevex.Voices.HitVoice.V4.HitVoiceV4Infos;

namespace Cydevex.Voices.HitVoice.V4;

/// <summary>
/// <see cref="HitVoiceV4Config"/> 用のファイル検索やファイル設定などを提供します。
/// </summary>
public static class HitVoiceV4Files
{
    private const string DllFileName = "HitVoice.dll";

    // v4ライブラリかどうか
    public static bool IsV4Dll(string path)
        => File.Exists(path)
           && Path.GetFileName(path).Equals(DllFileName, StringComparison.OrdinalIgnoreCase)
           && FileVersionInfo.GetVersionInfo(path)
               is { ProductMinorPart: 4 };

    public static string? FindV4Dll(string searchBase)
    {
        if (!Directory.Exists(searchBase))
            return null;

        // 再帰的に検索する
        var enumOption = new EnumerationOptions()
        {
            MatchType = MatchType.Simple, ReturnSpecialDirectories = false, RecurseSubdirectories = true,
            MaxRecursionDepth = 3
        };
        // The enumeration is lazy, so the walk stops at the first qualifying DLL; which one wins
        // among several depends on the order the file system yields.
        var files = Directory.EnumerateFiles(searchBase, "*.dll", enumOption);

        // HitVoice.dll でversion.minor==4を見つける
        foreach (var file in files)
            if (IsV4Dll(file))
                return file;
        return null;
    }

    /// <summary>
    /// Returns null for a missing folder, for HitVoiceV4UseMode.None, or when no .pcx file name
    /// matches a template; names compare ignoring case.
    /// </summary>
    public static string? FindV4VoiceDir(string searchBase, HitVoiceV4UseMode mode)
    {
        if (!Directory.Exists(searchBase))
            return null;
        if (mode == HitVoiceV4UseMode.None)
            return null;

        // 使う予定の音源のファイルだけを検索
        var templates = GetTemplates(mode).ToList();

        var enumOption = new EnumerationOptions()
        {
            MatchType = MatchType.Simple, ReturnSpecialDirectories = false, RecurseSubdirectories = true,
            MaxRecursionDepth = 3
        };
        var files = Directory.EnumerateFiles(searchBase, "*.pcx", enumOption)
            .Where(x => templates.Any(y => string.Equals(y.FileName, Path.GetFileName(x),
                StringComparison.InvariantCultureIgnoreCase)))
            .ToList();
        if (files.IsEmpty())
            return null;

        // ファイルが一番多いフォルダを選ぶべきだが、そんな多用途検索はないのと、フォルダ階層の条件も考えたくないので、
        // 最も早く見つけた順で返す。
        var fin = files
            .Select(Path.GetDirectoryName)
            .FirstOrDefault(x => x != null);
        if (fin == null)
            return null;

        return fin;
    }

    /// <summary>
    /// Stricter than the search: every template file for the mode must exist directly in the
    /// folder, so a folder chosen from one matching .pcx can still fail here.
    /// </summary>
    public static bool IsValidDirectory(string file, HitVoiceV4UseMode mode)
        => Directory.Exists(file) &&
           GetTemplates(mode).All(x => File.Exists(Path.Combine(file, x.FileName)));

    public static bool IsValidDll(string file)
        => File.Exists(file) && IsV4Dll(file);

    /// <summary>
    /// V4.0用音源のファイル検索を行います。
    /// 既に設定済みのパス指定は無視し、残りを検索して自動設定します。
    /// </summary>
    public static HitVoiceV4EngineConfig SearchFiles(HitVoiceV4EngineConfig config, string baseFolder,HitVoiceV4UseMode mode)
    {
        // The config's current paths are not read; a valid result replaces both paths, otherwise
        // the config comes back unchanged.
        var dll1 = FindDll(baseFolder);
        if (dll1 != null)
        {
            var voice1 = FindVoice(baseFolder, mode)!;
            // Both paths are set together or neither, so a DLL is never stored without a voice
            // folder that passed IsValidDirectory.
            if (voice1 != null && IsValidDll(dll1) && IsValidDirectory(voice1, mode))
                return config with
                {
                    V4DllPath = new SpecialPath(dll1),
                    V4VoicePath = new SpecialPath(voice1)
                };
        }
        
        return config;
    }
    /// <summary>
    /// V4.0用音源のファイル検索を行います。
    /// 既に設定済みのパス指定は無視し、残りを検索して自動設定します。
    /// 検索場所は ExePath, LocalAppData, RoamingAppData です。
    /// </summary>
    public static HitVoiceV4EngineConfig SearchFiles(HitVoiceV4EngineConfig config, HitVoiceV4UseMode mode)
    {
        // Passing null makes FindDll and FindVoice use the default folders.
        var dll1 = FindDll(null);
        if (dll1 != null)
        {
            var voice1 = FindVoice(null, mode)!;
            if (voice1 != null && IsValidDll(dll1) && IsValidDirectory(voice1, mode))
                return config with
                {
                    V4DllPath = new SpecialPath(dll1),
                    V4VoicePath = new SpecialPath(voice1)
                };
        }

        return config;
    }

    /// <summary>
    /// V4.0用Dllを検索します。見つからなかったら null です。
    /// 既定のフォルダ候補は<see cref="Directories.App"/>,<see cref="Directories.UserAppLocal"/>,<see cref="Directories.UserAppRoaming"/>です。
    /// 検索は再帰的に3階層まで検索します。
    /// </summary>
    public static string? FindDll(string? baseDirectory)
    {
        if (baseDirectory != null)
        {
            if (!Directory.Exists(baseDirectory)) return null;
            return FindV4Dll(baseDirectory);
        }

        // Folders are tried in GetDefaultFolders order and FirstOrDefault stops at the first hit;
        // a folder with no match yields null, which OfType drops.
        IEnumerable<string?> list = GetDefaultFolders().Select(FindV4Dll);
        return list.OfType<string>().FirstOrDefault();
    }

    /// <summary>
    /// V4.0用音源を検索します。見つからなかったら null です。
    /// 既定のフォルダ候補は<see cref="Directories.App"/>,<see cref="Directories.UserAppLocal"/>,<see cref="Directories.UserAppRoaming"/>です。
    /// 検索は再帰的に3階層まで検索します。
    /// </summary>
    public static string? FindVoice(string? baseDirectory,HitVoiceV4UseMode mode)
    {
        if (baseDirectory != null)
        {
            if (!Directory.Exists(baseDirectory)) return null;
            return FindV4VoiceDir(baseDirectory, mode);
        }

        // The voice folder is searched separately, so it may come from a different default folder
        // than the DLL.
        return GetDefaultFolders()
            .Select(s => FindV4VoiceDir(s, mode))
            .OfType<string>().FirstOrDefault();
    }

    // フォルダ決め打ちでの検索探すのに便利なやつ。
    static IEnumerable<string> GetDefaultFolders()
    {
        // The order of these yields is the search priority: app folder first, then local, then
        // roaming app data.
        yield return (string)Directories.App;
        yield return (string)Directories.UserAppLocal;
        yield return (string)Directories.UserAppRoaming;
    }
}
