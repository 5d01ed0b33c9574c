using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.Voices.HitVoice;

/// <summary>
/// 法人向け音声の話者一覧。合成エンジンが読み込んだ話者を <see cref="HitVoiceInfos"/> に設定する。
/// </summary>
[Disposable]
public sealed partial class HitVoiceVoiceProvider : IVoiceProvider
{
    // Disposable なものは、回収漏れに注意しましょう。
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public HitVoiceVoiceProvider()
    {
        HitVoiceInfos = new ReactivePropertySlim<IReadOnlyList<HitVoiceInfo>>(Array.Empty<HitVoiceInfo>())
            .AddTo(_d);

        // One entry per language, kept in order of first appearance.
        Languages = HitVoiceInfos
            .Select(VoiceToLanguage)
            .ToReadOnlyReactivePropertySlim(VoiceToLanguage(HitVoiceInfos.Value))
            .AddTo(_d);

        return;

        IReadOnlyList<LanguageTag> VoiceToLanguage(IReadOnlyList<HitVoiceInfo> x)
        {
            return x.Select(y => y.Language)
                .Distinct(LanguageTagEqualityComparer.Instance)
                .ToArray();
        }
    }

    public ReactivePropertySlim<IReadOnlyList<HitVoiceInfo>> HitVoiceInfos { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => HitVoiceInfos;

    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }

    /// <summary>
    /// 話者番号の話者。見つからなければ null。
    /// </summary>
    public HitVoiceInfo? GetVoice(int kind) => HitVoiceInfos.Value.FirstOrDefault(x => x.Kind == kind);

    /// <summary>
    /// 名前または番号の話者。見つからなければ null。
    /// </summary>
    public HitVoiceInfo? GetVoice(string nameOrId) => HitVoiceInfos.Value.FirstOrDefault(x => x.Is(nameOrId));

    /// <summary>
    /// 言語が一致する最初の話者。見つからなければ null。
    /// </summary>
    public HitVoiceInfo? GetVoice(LanguageTag languageTag)
        => HitVoiceInfos.Value.FirstOrDefault(x => languageTag.LanguageScriptEquals(x.Language))
           ?? HitVoiceInfos.Value.FirstOrDefault(x => languageTag.LanguageEquals(x.Language));

    /// <summary>
    /// 最初の話者。話者がなければ null。
    /// </summary>
    public HitVoiceInfo? GetVoice() => HitVoiceInfos.Value.FirstOrDefault();
}
