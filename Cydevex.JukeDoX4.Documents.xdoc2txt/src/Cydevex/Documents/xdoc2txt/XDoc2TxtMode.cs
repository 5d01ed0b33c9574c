using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Documents.xdoc2txt;

/// <summary>
/// xdoc2txt の使い方
/// </summary>
public enum XDoc2TxtMode
{
    /// <summary>使いません。</summary>
    [EnumDisplayName("使わない")]
    Disable,

    /// <summary>ほかに読み込める機能がない文書に使います。</summary>
    [EnumDisplayName("ほかに読み込めない場合に使う")]
    Normal,

    /// <summary>ほかの読み込み機能より優先して使います。</summary>
    [EnumDisplayName("優先して使う")]
    Prefer,
}
