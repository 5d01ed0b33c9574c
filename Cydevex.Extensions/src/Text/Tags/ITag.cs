using Cydevex.Extensions.Text.Tokens;
using Microsoft.Extensions.Primitives;
using Reactive.Bindings;

namespace Cydevex.Extensions.Text.Tags;

/// <summary>
/// Describes one tag. Its regex Pattern finds occurrences, and ToToken turns a segment into a
/// token. Values and NotAllowInput are reactive so observers follow changes.
/// </summary>
public interface ITag
{
    /// <summary>
    /// タグの名前を取得する
    /// </summary>
    string Summary { get; }
    
    /// <summary>
    /// 区分を取得する
    /// </summary>
    string Group { get; }
    
    /// <summary>
    /// 説明を取得する
    /// </summary>
    string Description { get; }

    /// <summary>
    /// マッチングに使う正規表現文字列を取得する
    /// </summary>
    string Pattern { get; }
    
    /// <summary>
    /// 入力中の値のリアクティブプロパティ
    /// </summary>
    IReadOnlyReactiveProperty<IReadOnlyList<TagValue>> Values { get; }
    
    /// <summary>
    /// 入力の抑止の有無
    /// </summary>
    IReadOnlyReactiveProperty<bool> NotAllowInput { get; }

    /// <summary>
    /// AutoTag.ソート優先度を取得する
    /// </summary>
    int GuiPriority { get; } 
    
    /// <summary>
    /// AutoTag.グルーピングの要否を取得する
    /// </summary>
    bool GuiGrouping { get; }

    /// <summary>
    /// トークン化を行う
    /// </summary>
    IToken ToToken(StringSegment stringSegment);
}
