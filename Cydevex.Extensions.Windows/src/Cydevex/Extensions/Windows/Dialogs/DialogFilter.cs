using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Extensions.Windows.Dialogs;

#nullable enable
/// <summary>
/// ファイルダイアログ フィルター
/// </summary>
public sealed record DialogFilter(string Description, string ExtensionPattern) {
    /// <summary>
    /// 新しいファイルダイアログ フィルターを初期化します。
    /// </summary>
    /// <param name="name">分類名</param>
    /// <param name="extensions">対象の拡張子</param>
    public DialogFilter(string name, params string[] extensions)
        : this(
            GetDescriptionPart(name, extensions),
            GetExtensionPatternPart(extensions)) {
    }

    /// <summary>
    /// フィルター文字列
    /// </summary>
    public string Filter => $"{Description}|{ExtensionPattern}";

    /// <summary>
    /// すべてのファイル
    /// </summary>
    public static DialogFilter All { get; } = new("すべてのファイル (*.*)", "*.*");

    /// <summary>
    /// フィルター文字列のうちの説明部分を取得します。
    /// </summary>
    /// <param name="name">分類名</param>
    /// <param name="extensions">対象となる拡張子。</param>
    /// <returns>
    /// 分類名が ")" で終了している場合、分類名をそのまま返します。
    /// 上記以外の場合、分類名と、対象となる拡張子を括弧でくくって返します。
    /// </returns>
    private static string GetDescriptionPart(string name, string[] extensions) {
        // A name ending in ")" is taken to list its extensions already. "Images (*.png)" stays as
        // it is, while "Images" with "*.png" and "*.jpg" becomes "Images (*.png;*.jpg)".
        if (name.EndsWith(")")) return name;
        return $"{name} ({string.Join(";", extensions)})";
    }

    /// <summary>
    /// フィルター文字列のうちの拡張子部のパターン部分を取得します。
    /// </summary>
    /// <param name="extensions">対象となる拡張子。</param>
    /// <returns>引数で指定された拡張子をセミコロンで連結された文字列。</returns>
    private static string GetExtensionPatternPart(string[] extensions) {
        // An empty extension list gives an empty pattern.
        return string.Join(";", extensions);
    }
}

/// <summary>
/// <see cref="DialogFilter"/> の拡張メソッド
/// </summary>
public static class DialogFilterExtension {
    /// <summary>
    /// ダイアログフィルターの配列から、ファイルダイアログで使用できるフィルター文字列を作成します。
    /// </summary>
    /// <param name="self"><see cref="IEnumerable&lt;T&gt;"/></param>
    /// <returns>ダイアログフィルターが空の場合 "すべてのファイル (*.*)", 配列の要素が 1 件の場合、文字列化した要素, 2 件以上の場合、各要素のフィルター文字列 (すべてのファイル以外が 2 件以上なら "すべての対応ファイル (拡張子)" を追加) を "|" で連結した文字列</returns>
    public static string Filter(this IEnumerable<DialogFilter> self) {
        // This copies the input once, so the summary filter added below never changes the caller's
        // collection.
        var filters = self.ToList();
        if (filters.IsEmpty()) return DialogFilter.All.Filter;
        if (filters.Count == 1) return filters[0].Filter;

        // Record equality compares Description and ExtensionPattern, so any filter equal in value
        // to All is excluded, not only the same instance.
        var extensionFilters = filters.Where(x => x != DialogFilter.All).ToArray();
        // The summary is appended last, and only for two or more non-All filters. For example,
        // "*.png" and "*.jpg;*.jpeg" give "(*.png;*.jpg;*.jpeg)".
        if (extensionFilters.Length >= 2 && extensionFilters.Any()) {
            var extensions = string.Join(";", filters.Where(x => x != DialogFilter.All).Select(x => x.ExtensionPattern));
            var summaryFilter = new DialogFilter($"すべての対応ファイル ({extensions})", extensions);
            filters.Add(summaryFilter);
        }

        return string.Join("|", filters.Select(x => x.Filter));
    }
}
