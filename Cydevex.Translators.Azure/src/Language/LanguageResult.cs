/*
 * Turns an HTTP response from the language-list request into a result flag, a sorted list of
 * language tags and a message. ParseAsync does not throw: a non-success status, an unparsable or
 * empty body, or any exception (cancellation included) becomes a failed result that carries a
 * message.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Linq;

namespace Cydevex.Translators.Azure.Language;

public sealed record LanguageResult
{
    public LanguageResult(bool Succeed, IReadOnlyList<LanguageTag>? Translated, string? Message)
    {
        this.Succeed = Succeed;
        this.Translated = Translated;
        this.Message = Message;
    }

    /// <summary>
    /// When Succeed is true, Translated is not null, and ParseAsync sets it that way only on the
    /// success path.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Translated))]
    public bool Succeed { get; init; }

    public IReadOnlyList<LanguageTag>? Translated { get; init; }

    public string? Message { get; init; }

    public static async ValueTask<LanguageResult> ParseAsync(HttpResponseMessage response,
                                                             bool                 disposeResponse,
                                                             CancellationToken    cancellationToken)
    {
        try
        {
            if (!response.IsSuccessStatusCode)
            {
                return new LanguageResult(false, null, "サーバーが正常な応答を返しませんでした。");
            }

            var result = JsonSerializer.Deserialize<Languages>(await response.Content.ReadAsStringAsync(cancellationToken));
            if (result is null)
            {
                return new LanguageResult(false, null, "サーバーからの応答を正常に処理できませんでした。");
            }

            // A body with no translation languages counts as a failure, not as a successful empty
            // list.
            if (result.Translations is not {Count: >0})
            {
                return new LanguageResult(false, null, "サーバーからの応答を正常に処理できませんでした。");
            }

            var languages = result.ToLanguageTags().ToReadOnlyList();
            return new LanguageResult(true, languages, "OK");
        }
        catch (Exception e)
        {
            return new LanguageResult(false, null, e.Message);
        }
        finally
        {
            // The response is disposed on every path, success or failure, but only when the caller
            // passes true.
            if (disposeResponse)
            {
                response.Dispose();
            }
        }
    }
}
