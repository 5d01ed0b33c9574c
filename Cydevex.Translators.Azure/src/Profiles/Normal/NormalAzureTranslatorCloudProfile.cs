/*
 * A translator profile that keeps the access key only in encrypted form and decrypts it on every
 * translation. When UseAccessToken is set, the key is first exchanged for a token at
 * AccessTokenEndPoint, and successful tokens are reused from a cache held per instance. Otherwise
 * the key and Region are sent with each translate request. Exceptions from the network and parsing
 * steps are caught and returned as failed results carrying the exception message, so callers check
 * Succeed. Encrypt and Decrypt derive the pass and salt with the same arguments.
 */
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Cryptography;
using Cydevex.Extensions.Data;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Auth;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using ZLogger;

namespace Cydevex.Translators.Azure.Profiles.Normal;

/// <summary>
/// アクセスキーで接続する、Azure翻訳サービスのクラウドプロファイルクラスです。
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class NormalAzureTranslatorCloudProfile : IAzureTranslatorCloudProfile
{
    /// <summary>
    /// The logger is static because Decrypt is static and logs without an instance.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(NormalAzureTranslatorCloudProfile));

    /// <summary>
    /// System.Text.Json uses this constructor when loading saved profiles, binding each parameter
    /// to the property of the same name.
    /// </summary>
    [JsonConstructor]
    public NormalAzureTranslatorCloudProfile(string name, string region, string accessTokenEndPoint, string languagesEndPoint, string translatorEndPoint, byte[] encryptedKey, bool useAccessToken)
    {
        Name = name;
        Region = region;
        AccessTokenEndPoint = accessTokenEndPoint;
        LanguagesEndPoint = languagesEndPoint;
        TranslatorEndPoint = translatorEndPoint;
        EncryptedKey = encryptedKey;
        UseAccessToken = useAccessToken;
    }

    /// <summary>
    /// 旧形式の接続設定。リージョンを持たず、常にアクセストークンで接続します。
    /// </summary>
    public NormalAzureTranslatorCloudProfile(string name, string accessTokenEndPoint, string languagesEndPoint, string translatorEndPoint, byte[] encryptedKey)
        : this(name, "global", accessTokenEndPoint, languagesEndPoint, translatorEndPoint, encryptedKey, true)
    {
    }

    public string Name { get; init; }

    public string Region { get; init; }

    public string AccessTokenEndPoint { get; init; }

    public string LanguagesEndPoint { get; init; }

    public string TranslatorEndPoint { get; init; }

    /// <summary>
    /// Only the encrypted key is stored.
    /// </summary>
    public byte[] EncryptedKey { get; init; }

    /// <summary>
    /// true: the key buys a token at AccessTokenEndPoint and the token is sent; false: the key and
    /// the region are sent with every translation.
    /// </summary>
    public bool UseAccessToken { get; init; }

    /// <summary>
    /// 利用可能なトークンをキャッシュ
    /// </summary>
    [JsonIgnore]
    TimeOutStorage<AzureAccessToken> TokenCache { get; } = new(TimeSpan.FromMinutes(8));

    /// <summary>
    /// パスワード
    /// </summary>
    [JsonIgnore]
    public static string Pass { get; } = "AzureTranslatorConnectionPass";

    /// <summary>
    /// イニシャライゼーションベクトル
    /// </summary>
    [JsonIgnore]
    public static string Iv { get; } = "AzureTranslatorConnectionIv";

    public ValueTask<AzureAvailability> GetAvailability(CancellationToken cancellationToken = default)
        => this.CheckAvailabilityAsync(cancellationToken);

    public async ValueTask<LanguageResult> LanguageAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // Only the translation scope is requested, and no key or token is sent for the
            // language list.
            var parameter = new LanguageParameters { EndPoint = LanguagesEndPoint, Scope = "translation" };
            var response = await LowLevelAzureTranslatorClient.HttpClient.LanguagesAsync(parameter, cancellationToken);
            return await LanguageResult.ParseAsync(response, true, cancellationToken);
        }
        catch (Exception e)
        {
            // A thrown exception becomes a failed result with no language list.
            return new(false, null, e.Message);
        }
    }

    public async ValueTask<TranslateResult> TranslateAsync(string source, string? from, string to, CancellationToken cancellationToken = default)
    {
        // The key is decrypted on every call, and a null result stops the method before any
        // network request.
        var key = Decrypt(EncryptedKey);
        if (key is null)
        {
            return new(false, null, "アクセスキーの暗号化を解除できませんでした。");
        }

        // The token stays empty when UseAccessToken is false, which makes the low-level client
        // send the key and Region in place of a bearer header.
        var accessToken = "";
        if (UseAccessToken)
        {
            // If getting the token fails, the translation ends with the token's message and no
            // translate request is sent.
            var token = await GetAccessToken(key, cancellationToken);
            if (!token.Succeed)
            {
                return new(false, null, token.Message);
            }
            accessToken = token.AccessToken;
        }

        try
        {
            // The single source string is sent as a one-element array and marked as HTML, in line
            // with the interface's HTML source text.
            var parameter = new TranslateParameters
            {
                Json = TranslateSource.ToJson([source]),
                EndPoint = TranslatorEndPoint,
                AccessToken = accessToken,
                To = to,
                From = from,
                TextType = "html",
            };
            // The key and Region are passed in both modes; the low-level client ignores them when
            // accessToken is non-empty.
            var response = await LowLevelAzureTranslatorClient.HttpClient.TranslateAsync(parameter, key, Region, cancellationToken);
            return await TranslateResult.ParseAsync(response, true, cancellationToken);
        }
        catch (Exception e)
        {
            return new(false, null, e.Message);
        }
    }

    /// <summary>
    /// トークンを取得
    /// </summary>
    private async ValueTask<AzureAccessToken> GetAccessToken(string key, CancellationToken cancellationToken)
    {
        // Only successful tokens are cached, for eight minutes.
        var cache = TokenCache.Value;
        if (cache is not null && cache.Succeed)
        {
            return cache;
        }

        try
        {
            var parameter = new AuthorizationTokenParameters { EndPoint = AccessTokenEndPoint, SubscriptionKey = key };
            var response = await LowLevelAzureTranslatorClient.HttpClient.AuthorizationTokenAsync(parameter, cancellationToken);
            var token = await AzureAccessToken.ParseAsync(response, true, cancellationToken);
            // A failed token is returned without touching the cache, so the next translation
            // requests a new one.
            if (token.Succeed)
            {
                TokenCache.Value = token;
                TokenCache.LastUpdate = token.DateTime;
            }
            return token;
        }
        catch (Exception e)
        {
            // A failed token carries an empty value and DateTime.MinValue; TranslateAsync reads
            // only its Succeed and Message.
            return new(false, "", DateTime.MinValue, e.Message);
        }
    }

    /// <summary>
    /// アクセスキーを復号
    /// </summary>
    public static string? Decrypt(byte[] encrypted)
    {
        // Any exception is logged and turns into a null result instead of being thrown.
        try
        {
            // The pass and salt come from the static Pass and Iv strings with fixed counts;
            // Encrypt calls Secret with the same arguments, so its output decrypts here.
            var pass = Secret.GetPass(Pass, 10000);
            var salt = Secret.GetIv(Iv, 1000);
            var keyByte = Secret.Decrypt(encrypted, pass.ToArray(), salt.ToArray());
            // The bytes are read as UTF-8, the encoding that Encrypt writes.
            return new UTF8Encoding().GetString(keyByte);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"");
        }
        return null;
    }

    /// <summary>
    /// アクセスキーを暗号
    /// </summary>
    public static byte[] Encrypt(string data)
    {
        // Unlike Decrypt, this method does not catch exceptions, so they reach the caller.
        var p = Secret.GetPass(Pass, 10000);
        var s = Secret.GetIv(Iv, 1000);
        return Secret.Encrypt(new UTF8Encoding().GetBytes(data), p.ToArray(), s.ToArray());
    }
}
