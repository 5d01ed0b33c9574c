/*
 * Captures process and entry-assembly facts once, in the static constructor, and serves them
 * through get-only static properties, so every later read sees the same values. Version, company
 * and title are null whenever the entry assembly is null, and company or title is also null when
 * its assembly attribute is missing.
 */
using System.Reflection;

namespace Cydevex.Extensions.Diagnostics;

using IO;

public static class ApplicationInfo
{
    static ApplicationInfo()
    {
        // Environment.ProcessPath can be null, and the null-conditional call then leaves Exe null
        // instead of throwing.
        Exe = Environment.ProcessPath?.AsFilePath();
        ExeDirectory = (DirectoryPath)AppContext.BaseDirectory;
        MainAssembly = Assembly.GetEntryAssembly();
        MainAssemblyVersion = MainAssembly?.GetName().Version;
        Company = MainAssembly == null
            ? null
            : (Attribute.GetCustomAttribute(MainAssembly, typeof(AssemblyCompanyAttribute))
                   as AssemblyCompanyAttribute)?.Company;
        Title = MainAssembly == null
            ? null
            : (Attribute.GetCustomAttribute(MainAssembly, typeof(AssemblyTitleAttribute))
                   as AssemblyTitleAttribute)?.Title;
    }

    /// <summary>
    /// 実行ファイルのファイルパス
    /// </summary>
    /// <remarks><see cref="Environment.ProcessPath" /> から取得。変更できないので public set/init はなし。</remarks>
    /// <value>実行ファイルのファイルパス。単体テスト実行時はnullが入る。</value>
    public static FilePath? Exe { get; }

    /// <summary>
    /// 実行ファイルのフォルダ
    /// </summary>
    public static DirectoryPath ExeDirectory { get; }

    /// <summary>
    /// アプリケーションのメインアセンブリ
    /// </summary>
    public static Assembly? MainAssembly { get; }

    /// <summary>
    /// アプリケーションのメインアセンブリのバージョン
    /// </summary>
    public static Version? MainAssemblyVersion { get; }

    /// <summary>
    /// 会社・組織名
    /// </summary>
    public static string? Company { get; }

    /// <summary>
    /// ソフトウェアのアプリケーション名
    /// </summary>
    public static string? Title { get; }
}
