/*
 * Wraps a synthesis HTTP response as a result. ParseAsync reads the audio bytes on success and
 * maps failing status codes to messages through GetError, and the result keeps the response so
 * that disposing the result releases it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;

namespace Cydevex.Voices.Azure.Cloud.Synthesize;

/// <summary>
/// MemberNotNullWhen lets callers use SynthesizedData without a null check once Succeed is true.
/// </summary>
public sealed record SynthesizeResult(
    [property: MemberNotNullWhen(true, "SynthesizedData")]
    bool Succeed,
    byte[]? SynthesizedData,
    string Message,
    HttpResponseMessage? ResponseMessage
    ) : IDisposable
{
    public void Dispose() => this.ResponseMessage?.Dispose();

    public static async ValueTask<SynthesizeResult> ParseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        try
        {
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsByteArrayAsync(cancellationToken)
                    .ConfigureAwait(false);

                // A success status with an empty body still fails, because there is no audio to
                // return.
                if (content is not null && content.Length > 0)
                {
                    return new(true, content, "OK", response);
                }
                else
                {
                    return new(false, null, "サーバーからの応答を正常に処理できませんでした。", response);
                }
            }
            else
            {
                return new(false, null, GetError(response.StatusCode), response);
            }
        }
        catch (Exception e)
        {
            // Writes the exception to the console and rethrows it; the profile's synthesis methods
            // catch it and return a failed result.
            Console.WriteLine(e);
            throw;
        }
    }

    public static string GetError(HttpStatusCode httpStatusCode)
    {
        // Any code not listed, for example 500, gets the generic message; ParseAsync calls this
        // only for non-success codes.
        return httpStatusCode switch
        {
            HttpStatusCode.OK => "音声合成が完了しました。",
            HttpStatusCode.BadRequest => "送信パラメーターに問題があります。",
            HttpStatusCode.Unauthorized => "認証に失敗しました。",
            HttpStatusCode.UnsupportedMediaType => "送信データの形式が間違っています。",
            HttpStatusCode.TooManyRequests => "制限を超過しています。",
            HttpStatusCode.BadGateway => "ネットワークに問題があります。",
            _ => "解析できないエラーが発生しました。"
        };
    }
}
