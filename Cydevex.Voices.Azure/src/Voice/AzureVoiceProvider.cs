/*
 * Publishes the Azure voice list as a reactive property and derives from it a list of distinct
 * languages, which is rebuilt whenever the list is replaced. Both properties are registered with
 * _d for disposal.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Cydevex.Extensions.Languages;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;

namespace Cydevex.Voices.Azure.Voice;

/// <summary>
/// Azureクラウド音声が使用するエンジン
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class AzureVoiceProvider : IVoiceProvider
{
    /// <inheritdoc/>
    public string EngineName => "Azureクラウド音声";

    /// <summary>
    /// Azureの声のリスト
    /// </summary>
    internal ReactivePropertySlim<IReadOnlyList<AzureVoice>> AzureVoices { get; }

    /// <inheritdoc/>
    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }

    /// <inheritdoc/>
    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => AzureVoices;

    /// <summary>
    /// インスタンス化
    /// </summary>
    public AzureVoiceProvider()
    {
        // Starts with an empty array, so Voices and Languages hold a value before any list is
        // assigned.
        AzureVoices = new ReactivePropertySlim<IReadOnlyList<AzureVoice>>(Array.Empty<AzureVoice>()).AddTo(_d);

        // この文字列変換は負荷が大きいので Language を直接処理しないでください
        // LanguageTag は秒 131,072回のオーダーで生成されると、処理が重すぎます
        Languages = AzureVoices
            .Select(ToLanguages)
            .ToReadOnlyReactivePropertySlim(Array.Empty<LanguageTag>()).AddTo(_d);
        return;

        // Reads the LanguageTag that each AzureVoice parsed once in its constructor instead of
        // parsing locale strings again. It keeps the first occurrence of each language as judged
        // by LanguageTagEqualityComparer.
        static IReadOnlyList<LanguageTag> ToLanguages(IReadOnlyList<AzureVoice> x) => x.Select(y => y.Language).Distinct(LanguageTagEqualityComparer.Instance).ToArray();
    }
}
