/*
 * Expands a path into further paths: a folder into its entries as full paths sorted
 * case-insensitively, a .lnk file into its shortcut target, and anything else into nothing.
 */
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Windows.IO.FileSystem;

namespace Cydevex.Extensions.Windows.IO;

/// <summary>
/// フォルダーの中身とショートカットのターゲットを抽出する <see cref="IPathExtractor"/>
/// </summary>
public sealed class WindowsPathExtractor : IPathExtractor {
    /// <summary>
    /// フォルダーならその中のファイルとフォルダーを名前順に、ショートカットならそのターゲットを返します。
    /// それ以外のパスからは何も抽出しません。
    /// </summary>
    public IEnumerable<string> Extract(string path) {
        if (Directory.Exists(path))
            return Directory.EnumerateFileSystemEntries(path).Order(StringComparer.OrdinalIgnoreCase).ToArray();

        // A null or empty target yields an empty result rather than an empty string.
        if (IsLink(path) && ShortCut.GetTarget(path) is { Length: > 0 } target)
            return [target];

        return [];
    }

    /// <summary>
    /// 拡張子が .lnk のファイルをショートカットと判定します。
    /// </summary>
    public bool IsLink(string path) {
        return File.Exists(path) && Path.GetExtension(path).Equals(".lnk", StringComparison.OrdinalIgnoreCase);
    }
}
