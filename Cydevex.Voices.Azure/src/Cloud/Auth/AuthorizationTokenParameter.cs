namespace Cydevex.Voices.Azure.Cloud.Auth
{
    /// <summary>
    /// <see cref="AzureAccessToken"/> の取得要求を行うパラメータを提供します。
    /// </summary>
    /// <param name="EndPoint">トークン要求先の URL。 このリソースの形式は <i>https://<b>{region}</b>.api.cognitive.microsoft.com/sts/v1.0/issueToken</i> です。 (<b>{region}</b> はリージョン識別子が置換される部分。)</param>
    /// <param name="SubscriptionKey">Azure の Cognitive Services のキーを指定します。 RESTful で使用する場合はこれが必要です。</param>
    public sealed record AuthorizationTokenParameter(string EndPoint, string SubscriptionKey);
}
