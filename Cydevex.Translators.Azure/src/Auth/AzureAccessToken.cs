/*
 * Turns an HTTP response into a result record. On a success status, the whole response body
 * becomes AccessToken, stamped with the current local time. A failure status or any exception
 * gives Succeed false, an empty token and DateTime.MinValue, with a message.
 */
using System.Net.Http;

namespace Cydevex.Translators.Azure.Auth;

public sealed record AzureAccessToken(bool Succeed, string AccessToken, DateTime DateTime, string Message)
{
    public static async ValueTask<AzureAccessToken> ParseAsync(
        HttpResponseMessage tokenResponse,
        bool disposeResponse,
        CancellationToken cancellationToken)
    {
        try
        {
            if (tokenResponse.IsSuccessStatusCode)
            {
                var responseObject = await tokenResponse.Content.ReadAsStringAsync(cancellationToken);
                return new AzureAccessToken(true, responseObject, DateTime.Now, "OK");
            }

            return new AzureAccessToken(false, "", DateTime.MinValue, "サーバーが正常な応答を返しませんでした。");
        }
        catch (Exception exception)
        {
            return new AzureAccessToken(false, "", DateTime.MinValue, exception.Message);
        }
        finally
        {
            // The response is disposed on every path, failures included, but only when the caller
            // passed disposeResponse true.
            if (disposeResponse)
            {
                tokenResponse.Dispose();
            }
        }
    }
}
