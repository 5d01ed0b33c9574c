/*
 * Holds one named set of Azure speech endpoints plus an encrypted access key, and runs voice
 * listing and synthesis against them. Every network method first calls GetAccessToken, which
 * reuses a cached successful token or decrypts the key and requests a new one. ListVoicesAsync,
 * SynthesizeAsync and SynthesizeCustomAsync then pass that token and an endpoint to
 * LowLevelAzureVoiceClient and turn the response into a result record. GetAvailability chains a
 * voice listing and a one-letter synthesis as a health check. Encrypt and Decrypt are the static
 * pair that produce and read the stored key bytes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Cryptography;
using Cydevex.Extensions.Data;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Auth;
using Cydevex.Voices.Azure.Cloud.ListVoice;
using Cydevex.Voices.Azure.Cloud.Synthesize;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using Cydevex.Voices.Azure.Voice;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using ZLogger;

namespace Cydevex.Voices.Azure.Cloud.Profiles;

/// <summary>
/// Azureクラウド音声情報
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class AzureVoiceCloudProfile : ObservableObject, IAzureVoiceCloudProfile
{
    /// <summary>
    /// The generated Name property raises change notifications, and JsonInclude keeps it in the
    /// serialized profile; the four fields below follow the same pattern.
    /// </summary>
    [ObservableProperty]
    [property: JsonInclude]
    private string _name;

    [ObservableProperty]
    [property: JsonInclude]
    private string _accessTokenEndPoint;

    [ObservableProperty]
    [property: JsonInclude]
    private string _listVoicesEndPoint;

    [ObservableProperty]
    [property: JsonInclude]
    private string _synthesizeEndPoint;

    /// <summary>
    /// Holds the UTF-8 key text as encrypted by Encrypt; within this class it is decrypted only
    /// into a local inside GetAccessToken, when the token cache has no successful token.
    /// </summary>
    [ObservableProperty]
    [property: JsonInclude]
    private byte[] _encryptedKey;

    /// <summary>
    /// 利用可能なトークンをキャッシュ
    /// </summary>
    [JsonIgnore]
    TimeOutStorage<AzureAccessToken> TokenCache { get; } = new(TimeSpan.FromMinutes(8));

    /// <summary>
    /// パスワード
    /// </summary>
    [JsonIgnore]
    public static string Pass { get; } = "AzureVoiceConnectionPass";

    /// <summary>
    /// イニシャライゼーションベクトル
    /// </summary>
    [JsonIgnore]
    public static string Iv { get; } = "AzureVoiceConnectionIv";

    /// <summary>
    /// Assigns the backing fields directly, so no property-change notifications fire while the
    /// profile is being built.
    /// </summary>
    public AzureVoiceCloudProfile(string name, string accessTokenEndPoint, string listVoicesEndPoint, string synthesizeEndPoint, byte[] encryptedKey)
    {
        this._name = name;
        this._accessTokenEndPoint = accessTokenEndPoint;
        this._listVoicesEndPoint = listVoicesEndPoint;
        this._synthesizeEndPoint = synthesizeEndPoint;
        this._encryptedKey = encryptedKey;
    }

    /// <summary>
    /// 音声合成利用可能状況を取得
    /// </summary>
    public async ValueTask<AzureAvailability> GetAvailability(HttpClient httpClient, AzureVoiceConfiguration setting, CancellationToken cancellationToken)
    {
        // The list result owns its HTTP response, so this using disposes it on every return path
        // of the check.
        using var voices = await this.ListVoicesAsync(httpClient, cancellationToken);
        if (!voices.Succeed)
        {
            return new(false, "Azureクラウド音声の一覧を取得できませんでした。Azureクラウド音声機能は利用可能できません。\r\n" + voices.Message);
        }

        // The test needs only one English voice, and the first whose language matches "en" is
        // used; with none, the check fails before any synthesis request is sent.
        var voice = voices.Voices.FirstOrDefault(x => x.Language.LanguageEquals("en"));
        if (voice is null)
        {
            return new(false, "Azureクラウド音声合成のテスト実行のための英語音声が存在しません。Azureクラウド音声機能は利用可能できません。\r\n" + voices.Message);
        }
        // Synthesizes the single text "a" as a small end-to-end probe of the token, the endpoint
        // and the output format in the setting.
        var latency = await this.SynthesizeAsync(httpClient, SsmlBuilder.GetSsml("a", voice.AzureVoiceValue, new()), setting, cancellationToken);
        // Disposes the synthesis result, and through it the HTTP response, once the outcome
        // message has been chosen.
        using var release = latency;
        if (latency.Succeed)
        {
            return new(true, "Azureクラウド音声合成のテスト実行に成功しました。Azureクラウド音声機能は利用可能です。");
        }
        else
        {
            return new(false, "Azureクラウド音声合成のテスト実行に失敗しました。Azureクラウド音声機能は利用可能できません。\r\n" + latency.Message);
        }
    }

    /// <summary>
    /// 音声の一覧を取得
    /// </summary>
    public async ValueTask<ListVoicesResult> ListVoicesAsync(HttpClient httpClient, CancellationToken cancellationToken)
    {
        // A token failure returns early with its message, so no list request is sent. The token
        // request sits outside the try, so an exception thrown while fetching the token reaches
        // the caller instead of becoming a failed result.
        var token = await this.GetAccessToken(httpClient, cancellationToken);
        if (!token.Succeed)
        {
            return new(false, default, token.Message, default);
        }
        try
        {
            var listVoicesParameter = new ListVoicesParameter(this.ListVoicesEndPoint, token.AccessToken);

            // Any exception from sending the request or parsing the reply is turned into a failed
            // result that carries the exception message.
            var message = await LowLevelAzureVoiceClient.ListVoicesAsync(httpClient, listVoicesParameter, cancellationToken);
            return await ListVoicesResult.ParseAsync(message, cancellationToken);
        }
        catch (Exception e)
        {
            return new(false, default, e.Message, default);
        }
    }

    /// <summary>
    /// 音声を合成
    /// </summary>
    public async ValueTask<SynthesizeResult> SynthesizeAsync(HttpClient httpClient, string ssml, AzureVoiceConfiguration setting, CancellationToken cancellationToken)
    {
        // Follows the same flow as ListVoicesAsync: the token comes first, then a request is built
        // from the synthesis endpoint, the SSML, and the format and user agent in the setting.
        var token = await this.GetAccessToken(httpClient, cancellationToken);
        if (!token.Succeed)
        {
            return new(false, default, token.Message, default);
        }
        try
        {
            var synthesizeParameter = new SynthesizeParameter
                (
                this.SynthesizeEndPoint, ssml, token.AccessToken, setting.Format, setting.UserAgent
                );

            var message = await LowLevelAzureVoiceClient.SynthesizeAsync(httpClient, synthesizeParameter, cancellationToken);
            return await SynthesizeResult.ParseAsync(message, cancellationToken);
        }
        catch (Exception e)
        {
            return new(false, default, e.Message, default);
        }
    }

    /// <summary>
    /// 独自の音声を合成
    /// </summary>
    public async ValueTask<SynthesizeCustomResult> SynthesizeCustomAsync(HttpClient httpClient, string ssml, string deploymentId, AzureVoiceConfiguration setting, CancellationToken cancellationToken)
    {
        // Differs from SynthesizeAsync only by adding deploymentId and calling the custom-voice
        // request; it uses the same SynthesizeEndPoint.
        var token = await this.GetAccessToken(httpClient, cancellationToken);
        if (!token.Succeed)
        {
            return new(false, default, token.Message, default);
        }
        try
        {
            var synthesizeCustomParameter = new SynthesizeCustomParameter
                (
                this.SynthesizeEndPoint, ssml, token.AccessToken, setting.Format, setting.UserAgent, deploymentId
                );

            var message = await LowLevelAzureVoiceClient.SynthesizeSsmlCustomAsync(httpClient, synthesizeCustomParameter, cancellationToken);
            return await SynthesizeCustomResult.ParseAsync(message, cancellationToken);
        }
        catch (Exception e)
        {
            return new(false, default, e.Message, default);
        }
    }

    /// <summary>
    /// トークンを取得
    /// </summary>
    public async ValueTask<AzureAccessToken> GetAccessToken(HttpClient httpClient, CancellationToken cancellationToken)
    {
        // A cached token is reused only when it is present and successful, so repeated calls while
        // the cache holds one send no authorization request.
        var cache = this.TokenCache.Value;
        if (cache is not null && cache.Succeed)
        {
            return cache;
        }

        // Decrypt returns null instead of throwing when the stored bytes cannot be decrypted; that
        // becomes a failed token with an empty access token.
        var p = Decrypt(this.EncryptedKey);
        if (p is null)
        {
            return new(false, "", default, "アクセスキーの暗号化を解除できませんでした。");
        }
        var authorizationTokenParameter = new AuthorizationTokenParameter(this.AccessTokenEndPoint, p);

        var message = await LowLevelAzureVoiceClient.AuthorizationTokenAsync(httpClient, authorizationTokenParameter, cancellationToken);

        var token = await AzureAccessToken.ParseAsync(message, true, cancellationToken);
        // Only successful tokens are cached, so a failed authorization is tried again on the next
        // call. LastUpdate is taken from the token's own DateTime, not from the current clock.
        if (token.Succeed)
        {
            this.TokenCache.Value = token;
            this.TokenCache.LastUpdate = token.DateTime;
        }
        return token;
    }

    /// <summary>
    /// アクセスキーを復号
    /// </summary>
    public static string? Decrypt(byte[] encrypted)
    {
        try
        {
            // Encrypt derives the password and salt from the same names and counts. Changing
            // either method alone makes the keys already stored unreadable.
            var pass = Secret.GetPass(Pass, 10000);
            var salt = Secret.GetIv(Iv, 1000);
            var keyByte = Secret.Decrypt(encrypted, pass.ToArray(), salt.ToArray());
            var encoding = new UTF8Encoding();
            return encoding.GetString(keyByte);
        }
        catch (Exception e)
        {
            // Any failure in derivation, decryption or decoding is logged and reported as null
            // instead of thrown.
            StaticLogger.OnError()?.ZLogError(e, $"");
        }
        return null;
    }

    /// <summary>
    /// アクセスキーを暗号
    /// </summary>
    public static byte[] Encrypt(string data)
    {
        // Produces the bytes stored in EncryptedKey: the text is UTF-8 encoded, then encrypted
        // with the password and salt derived exactly as in Decrypt.
        var p = Secret.GetPass(Pass, 10000);
        var s = Secret.GetIv(Iv, 1000);
        var encoding = new UTF8Encoding();
        var encrypted = Secret.Encrypt(encoding.GetBytes(data), p.ToArray(), s.ToArray());
        return encrypted;
    }

    /// <summary>
    /// Static so that Decrypt, which has no instance, can log through it.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureVoiceCloudProfile));
}
