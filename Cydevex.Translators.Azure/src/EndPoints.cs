using System.Collections.Generic;
using Cydevex.Extensions.Text;

namespace Cydevex.Translators.Azure;

/// <summary>
/// Each regional template takes the region as the {0} host prefix.
/// </summary>
public static class EndPoints
{
    /// <summary>
    /// アクセストークン取得用エンドポイントのグローバルURI
    /// </summary>
    public static string GlobalAccessTokenEndPoint { get; } = "https://api.cognitive.microsoft.com/sts/v1.0/issueToken";
    
    /// <summary>
    /// サポートする言語のリストを取得するエンドポイントー
    /// </summary>
    public static string DefaultLanguagesEndPoint { get; } = "https://api.cognitive.microsofttranslator.com/languages";
    
    /// <summary>
    /// 翻訳用エンドポイントのグローバルURI
    /// </summary>
    public static string GlobalTranslatorEndPoint { get; } = "https://api.cognitive.microsofttranslator.com/translate";
    
    /// <summary>
    /// リージョン別のアクセストークン取得用エンドポイントのテンプレート
    /// </summary>
    public static string RegionAccessTokenEndPointTemplate { get; } = "https://{0}.cognitive.microsoft.com/sts/v1.0/issueToken";
    
    /// <summary>
    /// リージョン別の翻訳用エンドポイントのテンプレート
    /// </summary>
    public static string RegionTranslatorEndPointTemplate { get; } = "https://{0}.cognitive.microsofttranslator.com/translate";

    /// <summary>
    /// 北米
    /// </summary>
    public static string UnitedStates { get; } = "api-nam";

    /// <summary>
    /// ヨーロッパ
    /// </summary>
    public static string Europe { get; } = "api-eur";

    /// <summary>
    /// アジア太平洋
    /// </summary>
    public static string APC { get; } = "api-apc";

    /// <summary>
    /// 知っているリージョン
    /// </summary>
    public static IList<string> KnownRegions { get; } = new List<string>() { UnitedStates, Europe, APC }.AsReadOnly();

    /// <summary>
    /// アクセストークン取得用エンドポイントを取得する
    /// </summary>
    /// <param name="region">リージョン</param>
    /// <returns>
    /// URI\
    /// nullの場合 or "global"の場合はグローバルエンドポイントを返す
    /// </returns>
    public static string GetAccessTokenEndPoint(string region)
    {
        // A null, empty or whitespace region falls back to the global endpoint, and so does the
        // exact string "global". The comparison is case-sensitive, so "Global" goes into the
        // template.
        if (region.IsNullOrWhiteSpace()) return GlobalAccessTokenEndPoint;
        if (region == "global") return GlobalAccessTokenEndPoint;
        return string.Format(RegionAccessTokenEndPointTemplate, region);
    }

    /// <summary>
    /// 翻訳用エンドポイントを取得する
    /// </summary>
    /// <param name="region">リージョン</param>
    /// <returns>
    /// URI\
    /// nullの場合 or "global"の場合はグローバルエンドポイントを返す
    /// </returns>
    public static string GetTranslatorEndPoint(string region)
    {
        if (region.IsNullOrWhiteSpace()) return GlobalTranslatorEndPoint;
        if (region == "global") return GlobalTranslatorEndPoint;
        return string.Format(RegionTranslatorEndPointTemplate, region);
    }
}
