/*
 * Tests LanguageVoiceProvider, which maps each language to a voice id, against a
 * CompositeVoiceRegistry built from in-memory engines. Engine holds a settable list of Voice
 * records and derives its language list from it. Changing List therefore changes both the voices
 * and the languages the registry sees.
 */
using Cydevex.Extensions.Languages;
using Cydevex.Voices;
using Cydevex.Voices.Setting;
using System.Reactive.Linq;
using Reactive.Bindings;

namespace JukeDoX4.Tests.Voices;

public sealed class LanguageVoiceTests
{
    private sealed record Voice(string DisplayName, string IdText, LanguageTag Language, string DisplayEngineName, int EnginePriority) : IVoice
    {
        public bool IsEmbedded => false;
        public bool IsCloud => false;
        public bool Is(string nameOrId) => DisplayName == nameOrId || IdText == nameOrId;
    }

    private sealed class Engine : IVoiceProvider
    {
        public Engine(params Voice[] voices)
        {
            List = new(voices);
            // Languages follows List: each new list is projected to the languages of its voices.
            Languages = List.Select(x => (IReadOnlyList<LanguageTag>)x.Select(v => v.Language).ToArray()).ToReadOnlyReactivePropertySlim<IReadOnlyList<LanguageTag>>([]);
        }

        public ReactivePropertySlim<IReadOnlyList<IVoice>> List { get; }
        public IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices => List;
        public IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }
    }

    private static readonly LanguageTag UsEnglish = LanguageTag.Parse("en-US");

    [Fact]
    public void Each_language_defaults_to_the_preferred_engine_and_a_chosen_voice_also_serves_the_root_language()
    {
        var cloud = new Engine(new Voice("Jenny", "cloud-jenny", UsEnglish, "クラウド", 1000), new Voice("Nanami", "cloud-nanami", KnownLanguageTags.Japanese, "クラウド", 1000));
        var sapi = new Engine(new Voice("Zira", "sapi-zira", UsEnglish, "SAPI音声", 100));
        using var registry = new CompositeVoiceRegistry([cloud, sapi]);
        var provider = new LanguageVoiceProvider();

        provider.Clear(registry);

        // For en-US, the SAPI voice with EnginePriority 100 is chosen over the cloud voice at
        // 1000. Japanese has only the cloud voice, and plain English gets no voice at all.
        Assert.Equal("sapi-zira", provider.Get(UsEnglish));
        Assert.Equal("cloud-nanami", provider.Get(KnownLanguageTags.Japanese));
        Assert.Null(provider.Get(KnownLanguageTags.English));

        var jenny = registry.GetIVoice("Jenny")!;
        provider.UseVoice(jenny);
        // UseVoice sets Jenny for en-US and also serves the root language, so en-GB, which has no
        // entry of its own, resolves to Jenny.
        Assert.Equal("cloud-jenny", provider.Get(LanguageTag.Parse("en-GB")));
        // Unsetting a voice that is not the current one leaves Jenny in place.
        provider.Unset(UsEnglish, registry.GetIVoice("Zira")!);
        Assert.Equal("cloud-jenny", provider.Get(UsEnglish));

        // After the SAPI voices are removed and Clear runs again, the chosen Jenny is kept. The
        // registry's languages shrink to those of the cloud engine.
        sapi.List.Value = [];
        provider.Clear(registry);
        Assert.Equal("cloud-jenny", provider.Get(UsEnglish));
        Assert.Equal([UsEnglish, KnownLanguageTags.Japanese], registry.Languages.Value);
    }
}
