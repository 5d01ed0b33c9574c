/*
 * Finds and checks the speech library file and the voice-data folder under a base directory. Both
 * searches walk subfolders with the shared enumeration options. Each returns the first path that
 * its Validate method accepts, so a search and a direct check of a chosen path apply the same
 * rules. The voice check depends on the templates FsVoiceFactory returns for the given checker.
 */
using Cydevex.Voices.FS.Voice;

namespace Cydevex.Voices.FS.Auth;

/// <summary>
/// 音声合成ライブラリと音声ファイルフォルダーの検索・検証
/// </summary>
public static class FsFiles
{
    private const string DllFileName = "AFS3AT3.DLL";
    private const string LangDicFileName = "AFS3TL03.DIC";
    private const string ProsDbFileName = "prdbdic3.bin";

    /// <summary>
    /// 基点フォルダー下を3階層まで検索し、最初に見つけた有効なライブラリのパスを返す。見つからなければ null。
    /// </summary>
    public static string? SearchDll(string baseDirectory, bool isSupported)
    {
        // An unsupported grade returns null without touching the disk.
        if (!isSupported || !Directory.Exists(baseDirectory)) return null;
        return Directory.EnumerateFiles(baseDirectory, DllFileName, SearchOption())
            .FirstOrDefault(x => ValidateDllFile(x, isSupported));
    }

    /// <summary>
    /// 基点フォルダーとその下を3階層まで検索し、最初に見つけた有効な音声ファイルフォルダーのパスを返す。見つからなければ null。
    /// </summary>
    public static string? SearchVoice(string baseDirectory, FsVoiceChecker checker)
    {
        if (!Directory.Exists(baseDirectory)) return null;
        // The base folder itself is tried before any subfolder.
        return Directory.EnumerateDirectories(baseDirectory, "*", SearchOption())
            .Prepend(baseDirectory)
            .FirstOrDefault(x => ValidateVoiceDirectory(x, checker));
    }

    /// <summary>
    /// グレードがサポートしていて、ライブラリのファイル名を持つファイルが存在するとき真。
    /// </summary>
    public static bool ValidateDllFile(string? path, bool isSupported)
        => isSupported
           && File.Exists(path)
           && Path.GetFileName(path).Equals(DllFileName, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// 言語辞書・発音データベースと、判定で利用できる音声すべての波形辞書があり、利用できる音声が一つ以上あるとき真。
    /// </summary>
    public static bool ValidateVoiceDirectory(string? path, FsVoiceChecker checker)
    {
        if (!Directory.Exists(path)) return false;
        // Built into a list once, so the count and the per-file check use the same templates.
        var templates = FsVoiceFactory.GetTemplates(checker).ToList();
        // The count test is needed because All returns true on an empty list.
        return templates.Count > 0
               && File.Exists(Path.Combine(path, LangDicFileName))
               && File.Exists(Path.Combine(path, ProsDbFileName))
               && templates.All(x => File.Exists(Path.Combine(path, x.FileName)));
    }

    /// <summary>
    /// Matching ignores case and recursion stops at depth 3, with "." and ".." excluded. A new
    /// options object is built on each call.
    /// </summary>
    private static EnumerationOptions SearchOption() => new()
    {
        MatchType = MatchType.Simple, MatchCasing = MatchCasing.CaseInsensitive, ReturnSpecialDirectories = false, RecurseSubdirectories = true, MaxRecursionDepth = 3
    };
}
