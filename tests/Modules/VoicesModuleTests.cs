/*
 * Covers the voice settings page model and the voice list view model over a HitVoice provider
 * whose voices the test sets directly. The first test builds LanguageVoice on a JSON setting
 * registry, marks one voice as used and checks the Japanese default both in memory and after
 * rebuilding the model on a fresh registry over the same file. The second shows that the composite
 * voice registry passes voices set after construction through to the list.
 */
using System.Text.Json;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Options;
using Cydevex.JukeDoX4.Voices.Information;
using Cydevex.JukeDoX4.Voices.Setting;
using Cydevex.Voices;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.Setting;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// The voice settings page's model of the default voice per language, kept in the setting file.
/// </summary>
public sealed class VoicesModuleTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-voices-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Each call builds a new model with its own option owner and language voice provider, so only
    /// the setting file links two instances.
    /// </summary>
    private LanguageVoice Start(HitVoiceVoiceProvider voices, JsonSettingRegistry registry)
        => new(new VoiceOptionOwner(registry), registry, new LanguageVoiceProvider(), new CompositeVoiceRegistry([voices]));

    [Fact]
    public void A_voice_chosen_for_a_language_becomes_its_default_and_is_kept_in_the_setting_file()
    {
        var voices = new HitVoiceVoiceProvider();
        voices.HitVoiceInfos.Value = [new HitVoiceInfo(1000, "一の声", "hvdata0.pcx"), new HitVoiceInfo(1001, "二の声", "hvdata1.pcx")];
        var registry = new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions());
        using var languageVoice = Start(voices, registry);

        var second = languageVoice.Items.Single(x => x.Voice.DisplayName == "二の声");
        // Setting Use on the second voice makes it the Japanese default and clears Use on the
        // first.
        second.Use.Value = true;

        Assert.Equal("二の声", languageVoice.LanguageVoiceProvider.Get(KnownLanguageTags.Japanese));
        Assert.False(languageVoice.Items.Single(x => x.Voice.DisplayName == "一の声").Use.Value);
        // A new registry on the same file forces the default to be read back from disk instead of
        // memory.
        using var reopened = Start(voices, new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
        Assert.Equal("二の声", reopened.LanguageVoiceProvider.LanguageVoices[KnownLanguageTags.Japanese]);
    }

    [Fact]
    public void The_voice_list_shows_the_voices_an_engine_finds_after_it_starts()
    {
        var voices = new HitVoiceVoiceProvider();
        using var registry = new CompositeVoiceRegistry([voices]);
        var list = new VoiceListControlViewModel(registry);
        Assert.Empty(list.Voices.Value);

        // The voices are set after the list is built, so the list must follow the provider's
        // changes.
        voices.HitVoiceInfos.Value = [new HitVoiceInfo(1000, "一の声", "hvdata0.pcx"), new HitVoiceInfo(1001, "二の声", "hvdata1.pcx")];

        Assert.Equal(["一の声", "二の声"], list.Voices.Value.Select(x => x.DisplayName));
    }
}
