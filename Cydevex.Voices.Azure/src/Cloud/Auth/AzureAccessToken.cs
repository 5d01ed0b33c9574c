using System.Net.Http;

namespace Cydevex.Voices.Azure.Cloud.Auth
{
    /// <summary>
    /// Text Speech サービスへのアクセスを承認するためのトークンを提供します。
    /// </summary>
    /// <param name="Succeed">要求が成功すると、<see langword="true"/> 。それ以外は <see langword="false"/> 。</param>
    /// <param name="AccessToken">JSON Web Token (JWT) 形式のアクセス トークン。</param>
    /// <param name="DateTime">トークンを発行した日時。</param>
    /// <param name="Message">要求に成功すると、サーバーからのメッセージが、それ以外はエラーか説明が格納されます。</param>
    /// <remarks>取得した <paramref name="AccessToken"/> は、要求のヘッダーに次の形式で使われます。</remarks>
    /// <example>
    /// <code>
    /// "Authorization" = $"Bearer {accessToken}";
    /// </code>
    /// </example>
    public sealed record AzureAccessToken(
         bool Succeed,
         string AccessToken,
        DateTime DateTime,
        string Message)
    {
        /// <summary>
        /// 指定された <see cref="HttpResponseMessage"/> オブジェクトの内容を解析し、<see cref="AzureAccessToken"/> レコードリテラルを非同期に返します。
        /// </summary>
        /// <param name="tokenResponse">解析する <see cref="HttpResponseMessage"/> オブジェクト。</param>
        /// <param name="disposeResponse">引数 <paramref name="tokenResponse"/> を使用済みリソースを解放するかどうかを示す値。 <see langword="true"/> は使用済みリソースを解放する。それ以外は<see langword="false"/> 。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/> オブジェクト。</param>
        /// <returns>解析に成功すると <see cref="AzureAccessToken"/> レコードリテラルを格納します。それ以外は失敗した状態を格納します。</returns>
        public static async ValueTask<AzureAccessToken> ParseAsync(HttpResponseMessage tokenResponse, bool disposeResponse, CancellationToken cancellationToken)
        {
            try
            {
                // サーバーからの応答を処理します。
                if (tokenResponse.IsSuccessStatusCode)
                {
                    var accessToken = await tokenResponse.Content.ReadAsStringAsync(cancellationToken);
                    // Local time at parse, not a time reported by the server.
                    var dateTime = DateTime.Now;
                    return new(true, accessToken, dateTime, "OK");
                }
                else
                {
                    // Failed results carry an empty token and DateTime.MinValue, so callers check
                    // Succeed before using either.
                    return new(false, "", DateTime.MinValue, "サーバーが正常な応答を返しませんでした。");
                }
            }
            catch (Exception ex)
            {
                // Every exception, including cancellation, becomes a failed token carrying the
                // exception message instead of propagating.
                return new(false, "", DateTime.MinValue, ex.Message);
            }
            finally
            {
                // Runs on every path, including after an exception. With disposeResponse true, the
                // caller must not use tokenResponse afterwards.
                if (disposeResponse)
                {
                    tokenResponse.Dispose();
                }
            }
        }
    }
}
