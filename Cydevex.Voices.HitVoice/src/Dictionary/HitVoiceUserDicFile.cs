/*
 * Creates, deletes and checks the pair of user dictionary files, a .dat and a .src file, inside a
 * given folder. Every path is the folder joined with a fixed file name. Each create or delete step
 * catches any exception and only logs it, so callers get no failure signal and must use Exists to
 * confirm the result.
 */
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using System;
using System.IO;
using ZLogger;

namespace Cydevex.Voices.HitVoice.Dictionary;

/// <summary>
/// ユーザー辞書のファイルを統一的に管理するユーティリティメソッドをまとめたstatic class
/// </summary>
public static class HitVoiceUserDicFile
{
    private const string DatFileName = "hvdicusr.dat";
    private const string SrcFileName = "hvdicusr.src";

    /// <summary>
    /// 存在していないユーザー辞書ファイルを生成する
    /// </summary>
    public static void CreateIfNotExists(string userDictFolderPath)
    {
        CreateDat(userDictFolderPath);
        CreateSrc(userDictFolderPath);
    }

    /// <summary>
    /// ユーザー辞書ファイルを再作成する(一度削除するので引数パスミスによる誤消去・情報取得失敗に注意)
    /// </summary>
    public static void Recreate(string userDictFolderPath)
    {
        // Deletes come first because the create methods skip existing files; if a delete fails and
        // is only logged, the old file survives and the following create leaves it unchanged.
        DeleteSrc(userDictFolderPath);
        DeleteDat(userDictFolderPath);

        CreateSrc(userDictFolderPath);
        CreateDat(userDictFolderPath);
    }

    public static void Delete(string userDictFolderPath)
    {
        DeleteDat(userDictFolderPath);
        DeleteSrc(userDictFolderPath);
    }

    public static bool Exists(string userDictFolderPath)
    {
        var datPath = Path.Combine(userDictFolderPath, DatFileName);
        var srcPath = Path.Combine(userDictFolderPath, SrcFileName);
        // True only when both files are present; a single file on its own counts as missing.
        return File.Exists(datPath) && File.Exists(srcPath);
    }

    public static void DeleteDat(string userDictFolderPath)
    {
        var datPath = Path.Combine(userDictFolderPath, DatFileName);
        // A missing file returns early without logging anything.
        if (!File.Exists(datPath)) return;
        try
        {
            File.Delete(datPath);
        }
        catch (Exception e)
        {
            Logger.OnError()?.ZLogError(e, $"ユーザー辞書ファイルの削除に失敗しました。");
        }
    }

    public static void DeleteSrc(string userDictFolderPath)
    {
        var srcPath = Path.Combine(userDictFolderPath, SrcFileName);
        if (!File.Exists(srcPath)) return;
        try
        {
            File.Delete(srcPath);
        }
        catch (Exception e)
        {
            Logger.OnError()?.ZLogError(e, $"ユーザー辞書ソースファイルの削除に失敗しました。");
        }
    }

    /// <summary>
    /// ユーザー辞書バイナリファイルを生成する(すでにファイルがあるときは何もしない)
    /// </summary>
    public static void CreateDat(string userDictFolderPath)
    {
        var datPath = Path.Combine(userDictFolderPath, DatFileName);

        if (File.Exists(datPath)) return;
        try
        {
            // File.Create makes a zero-length file, and disposing the stream at once releases the
            // handle so later opens are not blocked.
            using var _ = File.Create(datPath);
        }
        catch (Exception e)
        {
            Logger.OnError()?.ZLogError(
                e, $"ユーザー辞書バイナリファイルの生成に失敗しました。");
        }
    }

    /// <summary>
    /// ユーザー辞書文字列ファイルを生成する(すでにファイルがあるときは何もしない)
    /// </summary>
    public static void CreateSrc(string userDictFolderPath)
    {
        var srcPath = Path.Combine(userDictFolderPath, SrcFileName);
        if (File.Exists(srcPath)) return;
        try
        {
            using var _ = File.Create(srcPath);
        }
        catch (Exception e)
        {
            Logger.OnError()?.ZLogError(
                e, $"ユーザー辞書文字列ファイルの生成に失敗しました。");
        }
    }

    /// <summary>
    /// Created once for the type from the shared factory, with the class name as the log category;
    /// the OnError()?. calls skip logging when OnError yields null.
    /// </summary>
    static readonly ILogger Logger = Cydevex.Extensions.Logging.LogManager.LoggerFactory.CreateLogger(nameof(HitVoiceUserDicFile));
}
