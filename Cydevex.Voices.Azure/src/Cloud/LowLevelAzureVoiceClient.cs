/*
 * Extension methods on HttpClient that each build and send one raw request to the speech service:
 * token issue, voice listing, synthesis, and synthesis against a custom deployment. Each method
 * logs the endpoint at trace level, sets that call's headers, and returns the HttpResponseMessage
 * without reading or checking it, so the caller owns the response and must dispose it.
 * SynthesizeCustomResult.ParseAsync is one consumer that turns such a response into bytes or a
 * message. The token call authenticates with the subscription key header, and the other three send
 * a bearer access token. No state is shared between calls.
 */
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Auth;
using Cydevex.Voices.Azure.Cloud.ListVoice;
using Cydevex.Voices.Azure.Cloud.Synthesize;
using Cydevex.Voices.Azure.Voice;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using ZLogger;

namespace Cydevex.Voices.Azure.Cloud;

[Logging]
public static partial class LowLevelAzureVoiceClient
{
    /// <summary>
    /// WebSocket(未対応)
    /// </summary>
    public static async ValueTask<HttpResponseMessage> AuthorizationTokenAsync(
        this HttpClient httpClient,
        AuthorizationTokenParameter parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Request AccessToken. end point: {parameter.EndPoint}");
        // The using disposes only the request once SendAsync has finished. The returned response
        // is separate and is left for the caller to dispose.
        using var request = new HttpRequestMessage(HttpMethod.Post, parameter.EndPoint);
        request.Headers.Add("Ocp-Apim-Subscription-Key", parameter.SubscriptionKey);
        // SendAsync does not throw on 4xx or 5xx status codes; those come back as ordinary
        // responses for the caller to inspect.
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// 音声の一覧の取得
    /// </summary>
    public static async ValueTask<HttpResponseMessage> ListVoicesAsync(
        this HttpClient httpClient,
        ListVoicesParameter parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"List Voice. end point: {parameter.EndPoint}");
        using var request = new HttpRequestMessage(HttpMethod.Get, parameter.EndPoint);
        request.Headers.Add("Authorization", $"Bearer {parameter.AccessToken}");
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// 音声合成
    /// </summary>
    public static async ValueTask<HttpResponseMessage> SynthesizeAsync(
        this HttpClient httpClient,
        SynthesizeParameter parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Synthesize. end point: {parameter.EndPoint}");
        using var request = new HttpRequestMessage(HttpMethod.Post, parameter.EndPoint);
        request.Headers.Add("Authorization", $"Bearer {parameter.AccessToken}");
        request.Headers.Add("X-Microsoft-OutputFormat", parameter.Format);
        request.Headers.Add("User-Agent", parameter.UserAgent);
        //下記でないと、BOM付きなのでSSMLの<?xml と空白に識別してしまう。
        request.Content = new StringContent(parameter.Ssml, new UTF8Encoding(false), "application/ssml+xml");
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// CustomVoice向け
    /// </summary>
    public static async ValueTask<HttpResponseMessage> SynthesizeSsmlCustomAsync(
        this HttpClient httpClient,
        SynthesizeCustomParameter parameter,
        CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Synthesize Custom. end point: {parameter.EndPoint}");
        // An empty parsed collection is used as a builder because its ToString URL-encodes values;
        // for example, a deploymentId of "a b" becomes "deploymentId=a+b".
        var query = HttpUtility.ParseQueryString(string.Empty);
        query.Add("deploymentId", parameter.DeploymentId);

        // Assigning Query replaces any query string already present in EndPoint. new Uri throws
        // UriFormatException when EndPoint is relative or malformed.
        var uriBuilder = new UriBuilder(new Uri(parameter.EndPoint))
        {
            Query = query.ToString()
        };

        using var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
        request.Headers.Add("Authorization", $"Bearer {parameter.AccessToken}");
        request.Headers.Add("X-Microsoft-OutputFormat", parameter.Format);
        request.Headers.Add("User-Agent", parameter.UserAgent);
        request.Content = new StringContent(parameter.Ssml, new UTF8Encoding(false), "application/ssml+xml"); //本家の対応
        return await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
}
