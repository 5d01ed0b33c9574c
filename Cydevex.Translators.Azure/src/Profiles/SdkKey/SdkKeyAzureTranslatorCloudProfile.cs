/*
 * A translator profile that holds the key as plain text along with a resource endpoint and a
 * region. It always authenticates with the key and region headers and never uses a token. Both
 * service URLs are built from the single EndPoint, and exceptions are returned as failed results
 * carrying their message.
 */
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;

namespace Cydevex.Translators.Azure.Profiles.SdkKey;

/// <summary>
/// リソースのエンドポイント、リージョンとキーで接続する、Azure翻訳サービスのクラウドプロファイルクラスです。
/// </summary>
public sealed class SdkKeyAzureTranslatorCloudProfile : IAzureTranslatorCloudProfile
{
    public SdkKeyAzureTranslatorCloudProfile(string name, string region, string endPoint, string key)
    {
        Name = name;
        Region = region;
        EndPoint = endPoint;
        Key = key;
    }

    public string Name { get; init; }

    public string Region { get; init; }

    /// <summary>
    /// "/languages" and "/translate" are appended to it.
    /// </summary>
    public string EndPoint { get; init; }

    /// <summary>
    /// The key is held as plain text, unlike the EncryptedKey of NormalAzureTranslatorCloudProfile.
    /// </summary>
    public string Key { get; init; }

    public ValueTask<AzureAvailability> GetAvailability(CancellationToken cancellationToken = default)
        => this.CheckAvailabilityAsync(cancellationToken);

    public async ValueTask<LanguageResult> LanguageAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // TrimEnd removes every trailing slash, so an EndPoint ending in "/" or "//" and one
            // with no slash all produce a single slash before "languages".
            var parameter = new LanguageParameters { EndPoint = EndPoint.TrimEnd('/') + "/languages", Scope = "translation" };
            var response = await LowLevelAzureTranslatorClient.HttpClient.LanguagesAsync(parameter, cancellationToken);
            return await LanguageResult.ParseAsync(response, true, cancellationToken);
        }
        catch (Exception e)
        {
            return new(false, null, e.Message);
        }
    }

    public async ValueTask<TranslateResult> TranslateAsync(string source, string? from, string to, CancellationToken cancellationToken = default)
    {
        try
        {
            // An empty AccessToken makes the low-level client send Key and Region in place of a
            // bearer header, and Region is left out when it is blank.
            var parameter = new TranslateParameters
            {
                Json = TranslateSource.ToJson([source]),
                EndPoint = EndPoint.TrimEnd('/') + "/translate",
                AccessToken = "",
                To = to,
                From = from,
                TextType = "html",
            };
            var response = await LowLevelAzureTranslatorClient.HttpClient.TranslateAsync(parameter, Key, Region, cancellationToken);
            return await TranslateResult.ParseAsync(response, true, cancellationToken);
        }
        catch (Exception e)
        {
            // A thrown exception becomes a failed result with no translation.
            return new(false, null, e.Message);
        }
    }
}
