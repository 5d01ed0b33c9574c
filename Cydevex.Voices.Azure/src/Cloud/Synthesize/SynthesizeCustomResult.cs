/*
 * Wraps a synthesis HttpResponseMessage as either audio bytes or a Japanese message, and keeps the
 * response so that disposing the result also disposes it. ParseAsync reads the body only for a
 * success status. An empty body counts as failure, and any other status is mapped to a message by
 * GetError.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Voices.Azure.Cloud.Synthesize;

public sealed record SynthesizeCustomResult(
    [property: MemberNotNullWhen(true, "Data")]bool Succeed,
    byte[]? Data,
    string Message,
    HttpResponseMessage HttpResponseMessage)
    : IDisposable
{
    public void Dispose()
    {
        HttpResponseMessage?.Dispose();
    }
    public static async ValueTask<SynthesizeCustomResult> ParseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        try
        {
            if (response.IsSuccessStatusCode)
            {
                var fr = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
                // A success status with zero bytes, such as a 200 with no audio, is reported as a
                // failure rather than returning an empty clip.
                if (fr is null || fr.Length <= 0)
                {
                    return new SynthesizeCustomResult(false, null, "サーバーからの応答を正常に処理できませんでした。", response);
                }
                else
                {
                    return new SynthesizeCustomResult(true, fr, "OK", response);
                }
            }
            else
            {
                var error = GetError(response.StatusCode);
                return new SynthesizeCustomResult(false, null, error, response);
            }
        }
        catch (Exception ex)
        {
            // The exception is printed and then rethrown unchanged, so cancellation and read
            // errors still reach the caller.
            Console.WriteLine(ex);
            throw;
        }
    }
    public static string GetError(System.Net.HttpStatusCode httpStatusCode)
    {
        // ParseAsync only calls this for non-success codes, so the OK arm is never hit from there.
        // An unlisted code such as 403 Forbidden falls to the last arm.
        var msg = httpStatusCode switch
        {
            System.Net.HttpStatusCode.OK => "音声合成が完了しました。",
            System.Net.HttpStatusCode.BadRequest => "送信パラメーターに問題があります。",
            System.Net.HttpStatusCode.Unauthorized => "認証に失敗しました。",
            System.Net.HttpStatusCode.UnsupportedMediaType => "送信データの形式が間違っています。",
            System.Net.HttpStatusCode.TooManyRequests => "制限を超過しています。",
            System.Net.HttpStatusCode.BadGateway => "ネットワークに問題があります。",
            _ => "解析できないエラーが発生しました。"
        };
        return msg;
    }
}
