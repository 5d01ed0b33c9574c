/*
 * Tests AzureTranslator, AzureTranslationLanguage and the cloud profile classes against an
 * AzureTranslatorServer started for each test instance. Settings, profiles and the dictionary
 * database all live in a temp folder. The server is created with Key, and a profile with any other
 * key fails its check. TestTranslationLock switches the translation function on or off, and
 * TranslationTextProcessor is given the SVS and SVV tags so they survive translation.
 */
using System.Text.Json;
using TranslatorStandIn;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Translators;
using Cydevex.Translators.Azure;
using Cydevex.Translators.Azure.Dictionary;
using Cydevex.Translators.Azure.Dictionary.Dapper;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Profiles;
using Cydevex.Translators.Azure.Profiles.Normal;
using Cydevex.Translators.Azure.Profiles.SdkKey;
using Cydevex.Translators.Azure.Settings;
using Cydevex.Translators.Azure.Translation;
using Cydevex.Translators.Dictionary;
using Cydevex.Voices.Tags;
using Reactive.Bindings;

namespace JukeDoX4.Tests.Voices;

public sealed class TranslatorSettingOwner(JsonSettingRegistry registry) : OptionsOwner<AzureTranslatorSetting>(registry);

/// <summary>
/// The grade provider of this test: the translation function is on or off as the test says.
/// </summary>
public sealed class TestTranslationLock(bool enabled) : IAzureTranslationFunctionLock
{
    /// <summary>
    /// Both properties carry the constructor flag and are not changed afterwards.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Available { get; } = new ReactivePropertySlim<bool>(enabled);
    public IReadOnlyReactiveProperty<bool> Enabled { get; } = new ReactivePropertySlim<bool>(enabled);
}

public sealed class TranslationTests : IDisposable
{
    private const string Key = "stand-in-key";
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-translators-").FullName;
    private readonly AzureTranslatorServer _server = new(Key);
    private readonly TranslatorSettingOwner _setting;
    private readonly AzureTranslationDataStoreCache _cache = new();

    public TranslationTests()
    {
        // The server is started before any profile is built from its endpoints.
        _server.Start();
        _setting = new TranslatorSettingOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
        // The dictionary database is pointed at a file inside the temp folder.
        _setting.CurrentValue = _setting.CurrentValue with { Dictionary = new SpecialPath(SpecialDirectory.None, Path.Combine(_dir, "azure-translator.sqlite3")) };
    }

    public void Dispose()
    {
        _server.Dispose();
        _cache.Dispose();
    }

    private AzureTranslatorCloudProfiles NewProfiles()
        => new(_setting, new AzureTranslatorCloudProfilesSaveOptions(new JsonSettingRegistry(Path.Combine(_dir, "profiles.json"), new JsonSerializerOptions()), "Profiles"));

    private NormalAzureTranslatorCloudProfile StandIn(string key)
        => new("stand-in", "global", _server.AccessTokenEndPoint, _server.LanguagesEndPoint, _server.TranslatorEndPoint, NormalAzureTranslatorCloudProfile.Encrypt(key), true);

    private TranslationTextProcessor NewTextProcessor()
        => new(new TagRegistry([new TagSVS(), new TagSVV()], new DefaultTagFunctionLock()), _setting, _cache);

    private static async Task<T> WaitFor<T>(IReadOnlyReactiveProperty<T> property, Func<T, bool> done)
    {
        // Polls every 50 ms, up to 200 times (about 10 seconds), then returns the value whether or
        // not done holds. A timeout therefore shows up as a failed assert on the value.
        for (var i = 0; i < 200 && !done(property.Value); i++) await Task.Delay(50);
        return property.Value;
    }

    [Fact]
    public async Task A_text_is_translated_through_the_stand_in_with_its_tags_kept_and_dictionary_words_forced()
    {
        // A dictionary entry is saved through a store wired to _cache before the translator is
        // built, so the text processor can find it.
        using (var context = new TranslationDapperDataStoreProvider(new TranslationDbConnectionProvider(_setting), [new TranslationDapperTableConfigurator()], [_cache]).Open(true))
        {
            context.Current.Initialize();
            context.Current.Upsert(new AzureTranslationEntry("世界", "World", KnownLanguageTags.Japanese, KnownLanguageTags.English));
            context.Current.SaveChanges();
        }
        using var profiles = NewProfiles();
        profiles.Add(StandIn(Key));
        var functionLock = new TestTranslationLock(true);
        using var translator = new AzureTranslator(functionLock, profiles, _setting, NewTextProcessor());

        // Translation is attempted only after the profile's availability check has passed.
        Assert.True(await WaitFor(translator.Available, x => x));
        ITranslator iTranslator = translator;
        var translated = await iTranslator.Translate("こんにちは<SVS12>世界", KnownLanguageTags.English, KnownLanguageTags.Japanese);

        // The server prefixes the target language. The SVS tag comes back unchanged, and the
        // dictionary word is replaced by 'World' after a zero-width space.
        Assert.Equal("[en]こんにちは<SVS12>\u200BWorld", translated);
        Assert.Equal("[en]おはよう", await iTranslator.Translate("おはよう", KnownLanguageTags.English));
        // An unsupported target language yields an empty string.
        Assert.Equal("", await iTranslator.Translate("おはよう", LanguageTag.Parse("tlh")));

        using var language = new AzureTranslationLanguage(functionLock, profiles, _setting);
        var languages = await WaitFor(language.RawLanguages, x => x.Count > 0);
        Assert.Equal(["de", "en", "fr", "ja", "ko", "zh-Hans"], languages.Select(x => x.Value).Order(StringComparer.Ordinal));
        // The first source language offered is Auto.
        Assert.Equal(KnownLanguageTags.Auto, language.TranslateFromLanguages.Value[0]);
        ITranslationLanguage translationLanguage = language;
        // en-US maps to the supported 'en', and an unknown tag maps to null.
        Assert.Equal("en", translationLanguage.FixToSupportedLanguage(LanguageTag.Parse("en-US"))?.Value);
        Assert.Equal("zh-Hans", translationLanguage.GetTranslateLanguageTo("zh-Hans")?.Value);
        Assert.Null(translationLanguage.FixToSupportedLanguage(LanguageTag.Parse("tlh")));
    }

    [Fact]
    public async Task With_the_function_locked_nothing_is_translated()
    {
        using var profiles = NewProfiles();
        profiles.Add(StandIn(Key));
        using var translator = new AzureTranslator(new TestTranslationLock(false), profiles, _setting, NewTextProcessor());

        // With the lock off, the translator reports a status message, stays unavailable, and
        // Translate returns an empty string.
        Assert.Equal("この製品グレードではサポートされていません。", await WaitFor(translator.Status, x => x.Length > 0));
        Assert.False(translator.Available.Value);
        Assert.Equal("", await translator.Translate("こんにちは", KnownLanguageTags.English, null!, CancellationToken.None));
    }

    [Fact]
    public async Task A_wrong_key_fails_the_availability_check_and_the_key_and_region_profile_translates()
    {
        // GetAvailability reports failure as a result with a status message rather than throwing.
        var wrong = await StandIn("wrong-key").GetAvailability();
        Assert.False(wrong.Available);
        Assert.StartsWith("Azure翻訳のテスト実行に失敗しました。", wrong.Status);

        // A profile built from a region and a key against the server's base address.
        var sdk = new SdkKeyAzureTranslatorCloudProfile("sdk", "japaneast", _server.BaseAddress, Key);
        Assert.True((await sdk.GetAvailability()).Available);
        var result = await sdk.TranslateAsync("<div>猫</div>", "ja", "fr");
        // The HTML markup is kept, and only the text inside it is translated with the language
        // prefix.
        Assert.Equal("<div>[fr]猫</div>", result.Translated);
    }

    [Fact]
    public async Task The_profile_editor_checks_the_endpoints_before_it_adds_a_profile()
    {
        using var profiles = NewProfiles();
        using var editor = new NormalAzureTranslatorCloudProfileEditor(profiles);
        editor.AccessTokenEndPoint.Value = _server.AccessTokenEndPoint;
        // The server does not serve this languages endpoint, so AddAsync reports a single error
        // and adds nothing.
        editor.LanguagesEndPoint.Value = _server.BaseAddress + "missing";
        editor.TranslatorEndPoint.Value = _server.TranslatorEndPoint;
        editor.UseAccessToken.Value = true;
        editor.SetKey(Key);

        await editor.AddAsync();
        Assert.StartsWith("言語一覧が取得できませんでした。", Assert.Single(editor.Errors));
        Assert.Empty(profiles.Profiles);

        editor.LanguagesEndPoint.Value = _server.LanguagesEndPoint;
        await editor.AddAsync();
        // Once every endpoint answers, the profile is saved and the only entry in Errors is the
        // message shown.
        Assert.Equal(["接続設定を保存しました。"], editor.Errors);
        Assert.Equal("新しい接続設定", Assert.Single(profiles.Profiles).Name);
    }

    [Fact]
    public void Saved_profiles_are_read_back_with_their_kind_and_the_selection()
    {
        // Disposing the first owner before reloading means the second reads only what was saved.
        using (var profiles = NewProfiles())
        {
            profiles.Add(new SdkKeyAzureTranslatorCloudProfile("sdk", "japaneast", _server.BaseAddress, Key));
            profiles.Add(StandIn(Key));
        }

        using var reloaded = NewProfiles();

        // Each profile comes back as its own subclass in the order added. The encrypted key
        // decrypts to Key, and the second profile is the selected one.
        Assert.IsType<SdkKeyAzureTranslatorCloudProfile>(reloaded.Profiles[0]);
        var normal = Assert.IsType<NormalAzureTranslatorCloudProfile>(reloaded.Profiles[1]);
        Assert.Equal(Key, NormalAzureTranslatorCloudProfile.Decrypt(normal.EncryptedKey));
        Assert.Same(normal, reloaded.SelectedProfile.Value);
    }
}
