using Cydevex.Voices.Azure.Cloud.ListVoice;
using Cydevex.Voices.Azure.Cloud.Synthesize;
using Cydevex.Voices.Azure.Setting;
using System.Net.Http;
using System.Text.Json.Serialization;

namespace Cydevex.Voices.Azure.Cloud.Profiles
{
    /// <summary>
    /// Microsoft Azure の Text to Speech サービスによる合成エンジンの接続用プロファイルを表すインターフェイスを提供します。
    /// </summary>
    /// <remarks>
    /// 質問への回答全体でサブスクリプションまたはリソースが使われる可能性があるので、音声リソースのためのガバナンスに関する要件を考慮してください。 さまざまなアプリケーション、エンティティ、または環境に対して、別々に発行された複数のサブスクリプション キーまたは合成音声リソースを作成します。
    /// </remarks>
    [JsonDerivedType(derivedType: typeof(AzureVoiceCloudProfile), typeDiscriminator: "normal")]
    [JsonDerivedType(derivedType: typeof(Managed.ManagedAzureVoiceCloudProfile), typeDiscriminator: "managed")]
    public interface IAzureVoiceCloudProfile
    {
        /// <summary>
        /// 現在利用している表示名を取得します。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Text to Speech サービスの利用可否を要求します。
        /// </summary>
        /// <param name="httpClient">サーバーへの接続に利用するサーバーオブジェクト。</param>
        /// <param name="setting">サーバー接続に必要な情報を提供する <see cref="AzureVoiceConfiguration"/>。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
        /// <returns>処理結果の <see cref="AzureAvailability"/> を返します。</returns>
        ValueTask<AzureAvailability> GetAvailability(HttpClient httpClient, AzureVoiceConfiguration setting, CancellationToken cancellationToken);

        /// <summary>
        /// Text to Speech に利用可能な音声の一覧を要求します。
        /// </summary>
        /// <param name="httpClient">サーバーへの接続に利用するサーバーオブジェクト。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
        /// <returns>処理結果の <see cref="ListVoicesResult"/> を返します。</returns>
        ValueTask<ListVoicesResult> ListVoicesAsync(HttpClient httpClient, CancellationToken cancellationToken);

        /// <summary>
        /// Text to Speech に音声合成要求を行います。
        /// </summary>
        /// <param name="httpClient">サーバーへの接続に利用するサーバーオブジェクト。</param>
        /// <param name="ssml">Speech Synthesis Markup Language (SSML) 形式のマークアップ構造で音声を要求するために送られるテキストを指定します。</param>
        /// <param name="setting">サーバー接続に利用する各パラメーターを提供する <see cref="AzureVoiceConfiguration"/>。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
        /// <returns>処理結果の <see cref="SynthesizeResult"/> を返します。</returns>
        ValueTask<SynthesizeResult> SynthesizeAsync(HttpClient httpClient, string ssml, AzureVoiceConfiguration setting, CancellationToken cancellationToken);

        /// <summary>
        /// Text to Speech に音声合成要求を行います。
        /// </summary>
        /// <param name="httpClient">サーバーへの接続に利用するサーバーオブジェクト。</param>
        /// <param name="ssml">Speech Synthesis Markup Language (SSML) 形式のマークアップ構造で音声を要求するために送られるテキストを指定します。</param>
        /// <param name="deploymentId">サーバー接続に利用する Custom Voice 機能を利用するためのデプロイメント ID。</param>
        /// <param name="setting">サーバー接続に利用する各パラメーターを提供する <see cref="AzureVoiceConfiguration"/>。</param>
        /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
        /// <returns>処理結果の <see cref="SynthesizeCustomResult"/> を返します。</returns>
        ValueTask<SynthesizeCustomResult> SynthesizeCustomAsync(HttpClient httpClient, string ssml, string deploymentId, AzureVoiceConfiguration setting, CancellationToken cancellationToken);
    }
}
