using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;

namespace Cydevex.Translators.Azure.Profiles;

/// <summary>
/// Microsoft Azure の Translator サービスへの接続用プロファイルを表すインターフェイスを提供します。
/// </summary>
public interface IAzureTranslatorCloudProfile
{
    /// <summary>
    /// 表示名を取得します。
    /// </summary>
    string Name { get; }

    /// <summary>
    /// 翻訳サービスの利用可否を要求します。
    /// </summary>
    ValueTask<AzureAvailability> GetAvailability(CancellationToken cancellationToken = default);

    /// <summary>
    /// 翻訳に利用可能な言語の一覧を要求します。
    /// </summary>
    ValueTask<LanguageResult> LanguageAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// 翻訳を要求します。
    /// </summary>
    /// <param name="source">翻訳するHTMLテキスト</param>
    /// <param name="from">翻訳元言語。nullの場合は自動的に判別する。</param>
    /// <param name="to">翻訳先言語</param>
    /// <param name="cancellationToken">操作を取り消すために使用する <see cref="CancellationToken"/>。</param>
    ValueTask<TranslateResult> TranslateAsync(string source, string? from, string to, CancellationToken cancellationToken = default);
}
