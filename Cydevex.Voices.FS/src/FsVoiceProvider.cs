/*
 * Exposes the synthesizer's voices as a reactive list and derives the distinct languages they
 * cover, recomputing them whenever the list is replaced. FsVoices is the only writable source,
 * Voices presents it as IVoice, and Languages follows it.
 */
using System.Collections.Generic;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Languages;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.FS.Auth;
using Cydevex.Voices.FS.Interop;
using Cydevex.Voices.FS.Voice;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Serialization;

namespace Cydevex.Voices.FS;

[Disposable]
public sealed partial class FsVoiceProvider
    : IVoiceProvider
{
    // Disposable なものは、回収漏れに注意しましょう。
    [IgnoreDataMember]
    private readonly System.Reactive.Disposables.CompositeDisposable _d = new();

    public FsVoiceProvider()
    {
        // Starts empty and is added to _d, so disposing the provider releases it along with
        // Languages.
        FsVoices = new ReactivePropertySlim<IReadOnlyList<FsVoice>>(
            Array.Empty<FsVoice>())
            .AddTo(_d);

        // Seeded with the current voices so Languages is right before any change; for example, two
        // ja-JP voices yield one tag.
        Languages =
            FsVoices
                .Select(VoiceToLanguage)
                .ToReadOnlyReactivePropertySlim(
                    VoiceToLanguage(FsVoices.Value))
                .AddTo(_d);

        return;

        IReadOnlyList<LanguageTag> VoiceToLanguage(IReadOnlyList<FsVoice> x)
        {
            // Duplicates are removed with the LanguageTag comparer rather than by reference.
            return x.Select(y => y.Language)
                .Distinct(LanguageTagEqualityComparer.Instance)
                .ToArray();
        }
    }

    public string EngineName => "個人向け高品質日本語音声";

    internal ReactivePropertySlim<IReadOnlyList<FsVoice>> FsVoices { get; }

    public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages
    {
        get;
    }

    public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => FsVoices;
}
