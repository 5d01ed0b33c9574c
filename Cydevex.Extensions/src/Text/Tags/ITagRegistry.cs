using System.Text.RegularExpressions;
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Extensions.Text.Tags;

/// <summary>
/// タグの登録を提供する責務のインターフェース
/// </summary>
public interface ITagRegistry
{
    /// <summary>
    /// Every registered tag, unlike InputAllowedTags, which holds only the tags the product allows.
    /// </summary>
    IReadOnlyList<ITag> Tags { get; }
    
    /// <summary>
    /// プロダクトで許可されたタグを取得します
    /// </summary>
    IReadonlyObservableList<ITag> InputAllowedTags { get; }

    /// <summary>
    /// パターンを反復させて全ての正規表現を生成する
    /// </summary>
    /// <returns>すべてのパターン</returns>
    IEnumerable<Regex> GetAll();
}
