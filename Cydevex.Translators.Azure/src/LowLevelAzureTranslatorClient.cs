/*
 * Thin extension methods on HttpClient, each building one request for a single Azure Translator
 * operation and returning the raw response. The endpoint and other request details come from the
 * parameter object. The token request authenticates with the subscription key header, and the
 * language list request sends no credential. Translation authenticates either with a bearer token
 * or with key and region headers. Each request message is disposed after sending, while the shared
 * HttpClient property is reused across calls.
 */
using System.Net.Http.Headers;
using System.Web;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Auth;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using ZLogger;

namespace Cydevex.Translators.Azure;

/// <summary>
/// Azure Translator への要求を送信します。応答の状態は確認せず、呼び出し元が解析します。
/// </summary>
[Logging]
public static partial class LowLevelAzureTranslatorClient
{
    /// <summary>
    /// すべてのプロファイルで共有する接続
    /// </summary>
    internal static HttpClient HttpClient { get; } = new();

    /// <summary>
    /// アクセストークンの取得
    /// </summary>
    public static async ValueTask<HttpResponseMessage> AuthorizationTokenAsync(
        this HttpClient httpClient,
        AuthorizationTokenParameters parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Request AccessToken. {parameter}");
        // The request is sent as a POST with no content; only the key header is added.
        using var request = new HttpRequestMessage(HttpMethod.Post, parameter.EndPoint);
        request.Headers.Add("Ocp-Apim-Subscription-Key", parameter.SubscriptionKey);
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 言語一覧の取得。認証は不要です。
    /// </summary>
    public static async ValueTask<HttpResponseMessage> LanguagesAsync(
        this HttpClient httpClient,
        LanguageParameters parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Languages. {parameter}");
        // Setting Query on the UriBuilder replaces any query string already in the endpoint with
        // the one that AddQuery builds from an empty collection.
        var uriBuilder = new UriBuilder(new Uri(parameter.EndPoint))
        {
            Query = parameter.AddQuery(HttpUtility.ParseQueryString(string.Empty)).ToString()
        };
        using var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
        // Any extra headers come from the parameter object; no credential is added here.
        parameter.AddHeaders(request.Headers);
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 翻訳。アクセストークンが空の場合はサブスクリプションキーとリージョンで認証します。
    /// </summary>
    public static async ValueTask<HttpResponseMessage> TranslateAsync(
        this HttpClient httpClient,
        TranslateParameters parameter,
        string? subscriptionKey,
        string? region,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Translate. end point: {parameter.EndPoint}, to: {parameter.To}");
        // As with the language list, BuildQuery's result replaces any query already present in
        // EndPoint.
        var uriBuilder = new UriBuilder(new Uri(parameter.EndPoint))
        {
            Query = parameter.BuildQuery()
        };
        using var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
        // A non-empty token wins, and the subscriptionKey and region arguments are then ignored.
        if (parameter.AccessToken.IsNotNullOrEmpty())
        {
            request.Headers.Add("Authorization", $"Bearer {parameter.AccessToken}");
        }
        else
        {
            // The key is added as given, and the region header is added only when the region has
            // non-whitespace text.
            request.Headers.Add("Ocp-Apim-Subscription-Key", subscriptionKey);
            if (region.IsNotNullOrWhiteSpace())
            {
                request.Headers.Add("Ocp-Apim-Subscription-Region", region);
            }
        }

        // The body is parameter.Json, sent as bytes that are already encoded and labelled
        // application/json with a UTF-8 charset; it is not re-serialized here.
        request.Content = new ByteArrayContent(parameter.Json);
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "UTF-8" };
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
}
