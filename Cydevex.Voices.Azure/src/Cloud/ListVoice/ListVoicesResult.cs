using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Voice;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace Cydevex.Voices.Azure.Cloud.ListVoice
{
    /// <summary>
    /// Microsoft Azure の Text to Speech サービスに利用可能な音声の一覧を要求した結果を提供します。
    /// </summary>
    /// <param name="Succeed">要求に成功すると、<see langword="true"/> 。それ以外は <see langword="false"/> 。</param>
    /// <param name="Voices">
    /// 次の場合は、 現時点で 使用可能な音声のリスト Text to Speech サービス:
    /// <para>
    /// •は成功です。
    /// •合成墨滴に提供する音声名には、モデルの名前を含める必要があります。 例: <code>en-GB-RyanNeural</code> は <code>es-ES-ArnauNeural</code>。
    /// </para>
    /// </param>
    /// <param name="Message">要求に成功すると OK メッセージが、それ以外はエラー コード説明が格納されます。</param>
    /// <param name="ResponseMessage">サーバーからの応答を受信する <see cref="HttpResponseMessage"/> オブジェクト。</param>
    public sealed record ListVoicesResult(
        [property: MemberNotNullWhen(true, nameof(Voices))] bool Succeed,
        IReadOnlyList<AzureVoice>? Voices,
        string Message,
        HttpResponseMessage ResponseMessage) : IDisposable
    {
        /// <summary>
        /// Registers AzureVoiceGenderConverter so that gender values in each voice entry
        /// deserialize through it. The options are shared static so one instance serves every call.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new()
        {
            Converters =
            {
                new AzureVoiceGenderConverter()
            }
        };

        /// <summary>
        /// 使用済みリソースを解放します。
        /// </summary>
        public void Dispose() => ResponseMessage?.Dispose();

        /// <summary>
        /// サーバーから応答された <see cref="HttpResponseMessage"/> オブジェクトの内容を解析し、データからなる <see cref="ListVoicesResult"/> を非同期に返します。
        /// </summary>
        /// <param name="response">サーバーからの応答を受信する <see cref="HttpResponseMessage"/> オブジェクト。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
        /// <returns>解析に成功すると、解析結果を格納した <see cref="ListVoicesResult"/> レコードリテラルを格納します。それ以外は例外をスローします。</returns>
        public static async ValueTask<ListVoicesResult> ParseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    // サーバーからの結果を読み取ります。
                    var result = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

                    if (result is not null)
                    {
                        // 音声一覧を ASC オーダーで並び変えします。

                        var voices = ParseVoices(result)
                            .Select(static x => new AzureVoice(x))
                            .OrderBy(static x => x.Language)
                            .ThenBy(static x => x.AzureVoiceValue.VoiceType)
                            .ToArray();

                        // The response is stored in the result, not disposed here. The caller owns
                        // it and releases it through Dispose, on both success and failure paths.
                        return new(true, voices, "OK", response);
                    }
                    else
                    {
                        // サーバーからの応答が不正な場合はエラーを通知します。
                        return new(false, default, "サーバーからの応答を正常に処理できませんでした。", response);
                    }
                }
                else
                {
                    // A non-success status still returns a result holding the response. Status
                    // codes not listed in GetError map to the generic message.
                    return new(false, default, GetError(response.StatusCode), response);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Exceptions are only logged, then rethrown with the original stack. Unlike the
                // token parser, failures here surface as exceptions, and the response is not
                // disposed.
                throw;
            }
        }

        /// <summary>
        /// A JSON literal null yields an empty list instead of null, so the sort runs on zero items
        /// and the result is still a success with an empty Voices. Malformed JSON throws and
        /// reaches the catch below.
        /// </summary>
        private static IList<AzureVoiceValue> ParseVoices(string result)
            => JsonSerializer.Deserialize<List<AzureVoiceValue>>(result, options: Options) ?? new(0);

        /// <summary>
        /// 指定された状態コードに対するエラー メッセージを取得します。
        /// </summary>
        /// <param name="httpStatusCode">HTTP 状態コードを指定します。</param>
        /// <returns>指定された状態コードに対するメッセージを格納して返します。</returns>
        public static string GetError(HttpStatusCode httpStatusCode)
            => httpStatusCode switch
            {
                HttpStatusCode.OK => "音声一覧を取得しました。",
                HttpStatusCode.BadRequest => "送信パラメーターに問題があります。",
                HttpStatusCode.Unauthorized => "認証に失敗しました。",
                HttpStatusCode.UnsupportedMediaType => "送信データの形式が間違っています。",
                HttpStatusCode.TooManyRequests => "制限を超過しています。",
                HttpStatusCode.BadGateway => "ネットワークに問題があります。",
                _ => "解析できないエラーが発生しました。"
            };
    }
}
