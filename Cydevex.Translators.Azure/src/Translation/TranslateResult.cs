/*
 * Turns a Translator HTTP response into a success flag, the translated text and a message,
 * reducing each failure to a failed result rather than an exception. ParseAsync handles the body
 * for success codes and falls back to GetErrorFromStatusCode for the others. It disposes the
 * response only when asked.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Cydevex.Translators.Azure.Translation;

public sealed record TranslateResult
{
    public TranslateResult(bool Succeed, string? Translated, string? Message)
    {
        this.Succeed = Succeed;
        this.Translated = Translated;
        this.Message = Message;
    }
    /// <summary>
    /// Lets callers use Translated without a null check once Succeed is true.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Translated))]
    public bool Succeed { [MemberNotNullWhen(true, nameof(Translated))] get; [MemberNotNullWhen(true, nameof(Translated))] init; }
    public string? Translated { get; init; }
    public string? Message { get; init; }
    /// <summary>
    /// Reads the body only for 2xx codes and returns the Text of the first item of the first array
    /// element, so any further texts or target languages in the reply are dropped.
    /// </summary>
    public static async ValueTask<TranslateResult> ParseAsync(HttpResponseMessage response, bool disposeResponse, CancellationToken cancellationToken)
    {
        try
        {
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync(cancellationToken);
                var result = System.Text.Json.JsonSerializer.Deserialize<Translations[]>(json);
                // A null or empty array is reported as a failure with a fixed message, whereas a
                // missing or empty Items throws on indexing and is caught below.
                if (result != null && result.Length > 0)
                {
                    return new TranslateResult(true, result[0].Items[0].Text, "OK");
                }
                else
                {
                    return new TranslateResult(false, null, "サーバーからの応答を正常に処理できませんでした。");
                }
            }
            else
            {
                return new TranslateResult(false, null, GetErrorFromStatusCode(response.StatusCode));
            }
        }
        catch (Exception e)
        {
            return new TranslateResult(false, null, e.Message);
        }
        finally
        {
            // Runs after every return path, so the caller keeps ownership of the response when
            // disposeResponse is false.
            if (disposeResponse)
            {
                response.Dispose();
            }
        }
    }
    /// <summary>
    /// ステータスコードからエラー文を取得する
    /// </summary>
    /// <seealso cref="https://learn.microsoft.com/ja-jp/azure/ai-services/translator/reference/v3-0-translate#status-codes"/>
    public static string GetErrorFromStatusCode(HttpStatusCode statusCode)
    {
        // Maps the listed status codes to Japanese messages, and any unlisted code yields the
        // generic unknown-error text.
        return statusCode switch
        {
            HttpStatusCode.OK => "正常終了しました。",
            HttpStatusCode.BadRequest => "クエリ パラメーターの 1 つが欠落しているか無効です。 再試行する前に要求パラメーターを修正してください。",
            HttpStatusCode.Unauthorized => "要求を認証できませんでした。 資格情報が指定され、有効であることを確認してください。",
            HttpStatusCode.Forbidden => "要求は承認されません。 詳細なエラー メッセージを確認してください。 多くの場合、この状態コードは、試用版サブスクリプションで提供される無料翻訳をすべて使い切ったことを示します。",
            HttpStatusCode.RequestTimeout => "リソースが見つからないため、要求を処理できませんでした。 詳細なエラー メッセージを確認してください。 要求にカスタム カテゴリが含まれている場合、この状態コードは、多くの場合、カスタム翻訳システムがまだ要求を処理できる状態ではないことを示します。 要求は、待機期間 (たとえば、1 分) 後に再試行する必要があります。",
            HttpStatusCode.TooManyRequests => "クライアントが要求の制限を超えたため、サーバーは要求を拒否しました。",
            HttpStatusCode.InternalServerError => "予期しないエラーが発生しました。 エラーが解決しない場合は、エラー発生の日時、応答ヘッダー X-RequestID の要求識別子、要求ヘッダー X-ClientTraceID のクライアント識別子を添えてご報告ください。",
            HttpStatusCode.ServiceUnavailable => "サーバーが一時的に使用できません。 要求をやり直してください。 エラーが解決しない場合は、エラー発生の日時、応答ヘッダー X-RequestID の要求識別子、要求ヘッダー X-ClientTraceID のクライアント識別子を添えてご報告ください。",
            _ => "未知のエラーです"
        };
    }
    /// <summary>
    /// Supports tuple-style deconstruction such as var (ok, text, message) = result.
    /// </summary>
    public void Deconstruct(out bool Succeed, out string? Translated, out string? Message)
    {
        Succeed = this.Succeed;
        Translated = this.Translated;
        Message = this.Message;
    }
}
