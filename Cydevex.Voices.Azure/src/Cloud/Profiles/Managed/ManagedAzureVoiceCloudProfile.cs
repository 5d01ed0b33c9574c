/*
 * Implements a profile that does not hold Azure credentials itself. Each operation first posts the
 * profile's user key to its EndPoint to get an access token and the list-voices and synthesize
 * endpoints, then calls the low-level Azure client with them. Nothing from that managed info is
 * cached, so every call repeats the info request. Failures reported by the info parser, and
 * exceptions thrown during the Azure call, come back as failed result objects carrying a message.
 * Exceptions raised while sending the info request itself are not caught in this class.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.ListVoice;
using Cydevex.Voices.Azure.Cloud.Synthesize;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Synthesize;
using ZLogger;

namespace Cydevex.Voices.Azure.Cloud.Profiles.Managed;

[Logging]
public sealed partial class ManagedAzureVoiceCloudProfile : IAzureVoiceCloudProfile
{
    /// <summary>
    /// The three JsonInclude properties are what gets persisted for this profile in the profiles
    /// file.
    /// </summary>
    [JsonInclude]
    public required string EndPoint { get; init; }

    [JsonInclude]
    public required string UserKey { get; init; }

    [JsonInclude]
    public required string Name { get; init; }

    /// <summary>
    /// The logger is kept out of serialization.
    /// </summary>
    [IgnoreDataMember] private readonly ILogger<ManagedAzureVoiceCloudProfile> _logger =
        LogManager.CreateLogger<ManagedAzureVoiceCloudProfile>();

    /// <summary>
    /// Availability is probed by a real synthesis of the text "a" as SSML for the first English
    /// voice, as the normal profile does, so each check lists the voices and then synthesizes. On
    /// failure the listing or synthesis message follows after a line break.
    /// </summary>
    public async ValueTask<AzureAvailability> GetAvailability(HttpClient httpClient, AzureVoiceConfiguration setting,
        CancellationToken cancellationToken)
    {
        // The list result is disposable, and using releases it once the probe is done.
        using var voices = await ListVoicesAsync(httpClient, cancellationToken);
        // Voices is read only when the listing succeeded. The probe picks the first voice that
        // LanguageEquals matches with "en".
        var voice = voices.Succeed ? voices.Voices.FirstOrDefault(x => x.Language.LanguageEquals("en")) : null;
        if (voice is null)
        {
            // This covers both a failed listing and a successful one with no matching voice, and
            // the list result's message is appended.
            return new AzureAvailability(false,
                "Azureクラウド音声機能は利用可能できません。\r\n" + voices.Message);
        }

        // SynthesizeAsync fetches managed info again, so a probe makes two info requests in total.
        SynthesizeResult resutl =
            await SynthesizeAsync(httpClient, SsmlBuilder.GetSsml("a", voice.AzureVoiceValue, new()), setting, cancellationToken);
        return resutl.Succeed
            ? new AzureAvailability(true,
                "Azureクラウド音声機能は利用可能です。")
            : new AzureAvailability(false,
                "Azureクラウド音声機能は利用可能できません。\r\n" + resutl.Message);
    }

    public async ValueTask<ListVoicesResult> ListVoicesAsync(HttpClient httpClient,
        CancellationToken cancellationToken)
    {
        //アクセストークン取得パラメータ
        ManagedAzureVoiceInfo info = await GetManagedInfo(httpClient, cancellationToken);
        // The info record's message is passed through, and no Azure call is made.
        if (!info.Succeed)
        {
            return new ListVoicesResult(false, null, info.Message, null);
        }
        try
        {
            //音声リストのパラメータ
            var parameter = new ListVoicesParameter(info.ListVoicesEndPoint, AccessToken: info.AccessToken);
            // The token and endpoint come from this call's fresh managed info.
            HttpResponseMessage response =
                await LowLevelAzureVoiceClient.ListVoicesAsync(httpClient, parameter, cancellationToken);
            return await ListVoicesResult.ParseAsync(response, cancellationToken);
        }
        catch (Exception ex)
        {
            return new ListVoicesResult(false, null, ex.Message, null);
        }
    }


    /// <summary>
    /// Output format and user agent come from the given configuration, and the endpoint comes from
    /// the managed info.
    /// </summary>
    public async ValueTask<SynthesizeResult> SynthesizeAsync(HttpClient httpClient, string ssml,
        AzureVoiceConfiguration setting,
        CancellationToken cancellationToken)
    {
        //アクセストークン取得パラメータ
        ManagedAzureVoiceInfo info = await GetManagedInfo(httpClient, cancellationToken);
        if (!info.Succeed)
        {
            return new SynthesizeResult(false, null, info.Message, null);
        }
        try
        {
            //音声合成パラメータ
            var parameter = new SynthesizeParameter(info.SynthesizeendPoint, ssml, info.AccessToken,
                setting.Format, setting.UserAgent);


            HttpResponseMessage response =
                await LowLevelAzureVoiceClient.SynthesizeAsync(httpClient, parameter, cancellationToken);
            return await SynthesizeResult.ParseAsync(response, cancellationToken);
        }
        catch (Exception ex)
        {
            return new SynthesizeResult(false, null, ex.Message, null);
        }
    }

    /// <summary>
    /// Works like SynthesizeAsync plus a deployment id, and posts to the same synthesize endpoint
    /// the managed info returns.
    /// </summary>
    public async ValueTask<SynthesizeCustomResult> SynthesizeCustomAsync(HttpClient httpClient, string ssml,
        string deployId, AzureVoiceConfiguration setting,
        CancellationToken cancellationToken)
    {
        //アクセストークン取得パラメータ
        ManagedAzureVoiceInfo info = await GetManagedInfo(httpClient, cancellationToken);
        if (!info.Succeed)
        {
            return new SynthesizeCustomResult(false, null, info.Message, null);
        }
        try
        {
            //音声合成パラメータ
            var parameter = new SynthesizeCustomParameter(info.SynthesizeendPoint,
                ssml, info.AccessToken, setting.Format, setting.UserAgent, deployId);


            HttpResponseMessage response =
                await LowLevelAzureVoiceClient.SynthesizeSsmlCustomAsync(httpClient, parameter, cancellationToken);
            return await SynthesizeCustomResult.ParseAsync(response, cancellationToken);
        }
        catch (Exception ex)
        {
            return new SynthesizeCustomResult(false, null, ex.Message, null);
        }
    }



    /// <summary>
    /// Posts EndPoint and UserKey, then parses the reply with disposeResponse set to true, so the
    /// response is released once it has been read.
    /// </summary>
    public async Task<ManagedAzureVoiceInfo> GetManagedInfo(HttpClient httpClient, CancellationToken cancellationToken)
    {
        var param = new ManagedAzureCloudParameter
        {
            EndPoint = EndPoint,
            UserKey = UserKey
        };
        HttpResponseMessage response =
            await httpClient.GetManagedInfoAsync(param, cancellationToken);
        return await ManagedAzureVoiceInfo.ParseAsync(response, true, cancellationToken);
    }
}
