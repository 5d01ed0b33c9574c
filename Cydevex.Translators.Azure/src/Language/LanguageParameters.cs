/*
 * Holds the parameters of the Translator request that lists supported languages and writes them
 * onto an outgoing request. AddQuery puts api-version, and scope when set, into the query string.
 * AddHeaders sends Accept-Language and X-ClientTraceId as HTTP headers, even though they carry
 * QueryParameter attributes. EndPoint is used by neither method and appears only in ToString.
 */
using System.Collections.Specialized;
using System.Net.Http.Headers;
using Cydevex.Translators.Azure.Attributes;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Translators.Azure.Language;

/// <summary>
/// サポートされる言語のリストを取得します。 [パラメーター](#request-parameters) プロパティを使用して、返されるデータのセットを絞り込みます。
/// </summary>
/// <param name="EndPoint">https://api.cognitive.microsofttranslator.com</param>
public sealed record LanguageParameters
{
    /// <summary>
    /// Required at construction but not written by AddQuery or AddHeaders.
    /// </summary>
    public required string EndPoint { get; init; }

    /// <summary>
    /// クライアントによって要求される API のバージョン。 値は 3.0 とする必要があります。
    /// </summary>
    [QueryParameter("api-version", "クライアントによって要求される API のバージョン。 値は 3.0 とする必要があります。")]
    public string? ApiVersion { get; init; } = "3.0";

    /// <summary>
    /// 取得する言語のグループを定義する名前のコンマ区切りのリスト。 使用できるグループ名は、'translation'、'transliteration'、および 'dictionary' です。 スコープを指定しなければ、すべてのグループが返されます。これは、'scope=translation,transliteration,dictionary' を渡すのと同じです。 サポートされている言語のどのセットが自分のシナリオに適しているかを判断するには、[応答オブジェクト](#response-body) の説明を参照してください。
    /// </summary>
    [QueryParameter("scope", "取得する言語のグループを定義する名前のコンマ区切りのリスト。 使用できるグループ名は、'translation'、'transliteration'、および 'dictionary' です。 スコープを指定しなければ、すべてのグループが返されます。これは、'scope=translation,transliteration,dictionary' を渡すのと同じです。 サポートされている言語のどのセットが自分のシナリオに適しているかを判断するには、[応答オブジェクト](#response-body) の説明を参照してください。")]
    public string? Scope { get; init; }

    /// <summary>
    /// ユーザー インターフェイス文字列に使用する言語。 応答内のフィールドには、言語の名前やリージョンの名前などがあります。 これらの名前が返される言語を定義するには、このパラメーターを使用します。 言語は、整形式の BCP 47 言語タグを使用して指定します。 たとえば、フランス語の名前を要求するには「fr」の値を使用し、繁体字中国語の名前を要求するには「zh-Hant」の値を使用します。
    /// ターゲット言語が指定されていない場合、またはローカライズされた言語を利用できない場合、名前は英語で提供されます。
    /// </summary>
    [QueryParameter("Accept-Language", "ユーザー インターフェイス文字列に使用する言語。 応答内のフィールドには、言語の名前やリージョンの名前などがあります。 これらの名前が返される言語を定義するには、このパラメーターを使用します。 言語は、整形式の BCP 47 言語タグを使用して指定します。 たとえば、フランス語の名前を要求するには「fr」の値を使用し、繁体字中国語の名前を要求するには「zh-Hant」の値を使用します。\r\nターゲット言語が指定されていない場合、またはローカライズされた言語を利用できない場合、名前は英語で提供されます。")]
    public string? AcceptLanguage { get; init; }

    /// <summary>
    /// 要求を一意に識別する、クライアントで生成された GUID。
    /// </summary>
    [QueryParameter("X-ClientTraceId", "要求を一意に識別する、クライアントで生成された GUID。")]
    public string? ClientTraceId { get; init; }


    public NameValueCollection AddQuery(NameValueCollection query)
    {
        // Added without a check; if a caller sets ApiVersion to null, NameValueCollection still
        // adds the key, with a null value.
        query.Add("api-version", ApiVersion);
        // Left out when null so that the service falls back to returning every group.
        if (Scope != null)
        {
            query.Add("scope", Scope);
        }

        // Returns the same collection it was given, so calls can be chained.
        return query;
    }

    public HttpRequestHeaders AddHeaders(HttpRequestHeaders headers)
    {
        if (AcceptLanguage != null)
        {
            // HttpRequestHeaders.Add validates the value of a known header such as Accept-Language
            // and throws on a malformed value.
            headers.Add($"{"Accept-Language"}", $"{AcceptLanguage}");
        }

        if (ClientTraceId != null)
        {
            headers.Add($"{"X-ClientTraceId"}", $"{ClientTraceId}");
        }

        return headers;
    }

    /// <summary>
    /// Prints every property, including null ones as empty text.
    /// </summary>
    public override string ToString()
    {
        return $"{"EndPoint"}: {EndPoint}, {"ApiVersion"}: {ApiVersion}, {"Scope"}: {Scope}, {"AcceptLanguage"}: {AcceptLanguage}, {"ClientTraceId"}: {ClientTraceId}";
    }
}
