namespace Cydevex.Extensions.Languages;

/// <summary>
/// よく使われる言語ネームの定義
/// </summary>
public static class KnownLanguage
{
    /// <summary>
    /// 日本語
    /// </summary>
    public const string Ja = "ja";
        
    /// <summary>
    /// 英語
    /// </summary>
    public const string En = "en";
        
    /// <summary>
    /// 中国語(簡体字)
    /// </summary>
    public const string Zh_CN = "zh-Hans";
        
    /// <summary>
    /// 中国語(繁体字香港)
    /// </summary>
    public const string Zh_HK = "zh-Hant";
        
    /// <summary>
    /// 中国語(繁体字台湾)
    /// </summary>
    public const string Zh_TW = "zh-Hant";
        
    /// <summary>
    /// 中国語(簡体字)
    /// </summary>
    public const string Zh_Hans = "zh-Hans";

    /// <summary>
    /// 中国語(繁体字)
    /// </summary>
    public const string Zh_Hant = "zh-Hant";
        
    /// <summary>
    /// 韓国語
    /// </summary>
    public const string Ko = "ko";
        
    /// <summary>
    /// ドイツ語
    /// </summary>
    public const string De = "de";
        
    /// <summary>
    /// フランス語
    /// </summary>
    public const string Fr = "fr";
        
    /// <summary>
    /// スペイン語
    /// </summary>
    public const string Es = "es";
        
    /// <summary>
    /// ポルトガル語
    /// </summary>
    public const string Pt = "pt";
        
    /// <summary>
    /// イタリア語
    /// </summary>
    public const string It = "it";
        
    /// <summary>
    /// ベトナム語
    /// </summary>
    public const string Vi = "vi";
        
    /// <summary>
    /// タイ語
    /// </summary>
    public const string Th = "th";
        
    /// <summary>
    /// インドネシア語
    /// </summary>
    public const string Id = "id";
}
