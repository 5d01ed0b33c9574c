/*
 * Runs the Azure voice connection editor against a local speech server, with settings kept in a
 * temporary folder. Edit drives one editor through either validation or adding, then polls its
 * messages. The second test builds a fresh profile list from the same settings file, which proves
 * the added connection was saved, selected and still answers the server.
 */
using System.Text.Json;
using AzureSpeech.Server;
using Cydevex.Extensions.Location;
using Cydevex.Extensions.Options;
using Cydevex.JukeDoX4.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Cloud.Profiles;
using Cydevex.Voices.Azure.Setting;
using Cydevex.Voices.Azure.Voice;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// The Azure voice connection page's new-profile editor, checked online against the Azure Speech
/// stand-in.
/// </summary>
public sealed class AzureVoiceModuleTests : IDisposable
{
    /// <summary>
    /// The server accepts only this key, so the "wrong-key" case must fail the check.
    /// </summary>
    private const string Key = "azure-voice-page-key";
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-azure-").FullName;
    private readonly AzureSpeechServer _server = new(Key);
    private readonly HttpClient _httpClient = new();

    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own server and folder,
    /// which Dispose removes.
    /// </summary>
    public AzureVoiceModuleTests() => _server.Start();

    public void Dispose()
    {
        _server.Dispose();
        _httpClient.Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Fills the new-connection editor with the stand-in's endpoints, runs its check or its add and
    /// waits for the last message.
    /// </summary>
    private async Task<AzureVoiceConfigurationOwner> Edit(string name, string key, bool add, string last)
    {
        var registry = new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions());
        var configuration = new AzureVoiceConfigurationOwner(registry) { Format = "riff-24khz-16bit-mono-pcm" };
        using var profiles = new AzureVoiceCloudProfiles(configuration);
        using var option = new AzureVoiceOptionOwner(registry, new AzureVoiceProvider());
        using var editor = new AzureVoiceEditViewModel(profiles, _httpClient, option, configuration);
        editor.Name.Value = name;
        editor.AccessTokenEndPoint.Value = _server.AccessTokenEndPoint;
        editor.ListVoiceEndPoint.Value = _server.ListVoicesEndPoint;
        editor.SynthesizeEndPoint.Value = _server.SynthesizeEndPoint;
        editor.AccessKey.Value = key;

        (add ? editor.Add : editor.Validate).Execute();

        var messages = add ? editor.RegisterErrors : editor.ValidateErrors;
        // Polls up to 200 times at 50 ms, about 10 seconds, before the assertion reports the
        // missing message.
        for (var i = 0; i < 200 && !messages.Contains(last); i++) await Task.Delay(50);
        Assert.Contains(last, messages);
        return configuration;
    }

    [Theory]
    [InlineData(Key, "現在の設定は利用可能です。保存が可能です。")]
    [InlineData("wrong-key", "接続設定に問題があります。保存できません。")]
    public async Task A_new_connection_is_checked_against_the_service_before_it_can_be_saved(string key, string last)
        => await Edit("検証用の接続", key, false, last);

    [Fact]
    public async Task An_added_connection_is_saved_selected_and_read_back_working()
    {
        // The profile list lives in the user's application folder; the test puts back what it found.
        var file = Directories.UserAppLocal.GetFile("azure-voice-profiles.json").FullPath!;
        var before = File.Exists(file) ? File.ReadAllBytes(file) : null;
        try
        {
            var configuration = await Edit("追加した接続", Key, true, "接続設定を保存しました。");

            // A new registry on the same settings file shows that the selection survives a reload,
            // not only the editor's in-memory state.
            using var reread = new AzureVoiceCloudProfiles(new AzureVoiceConfigurationOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions())));
            var profile = reread.SelectedProfile.Value;
            Assert.Equal("追加した接続", profile.Name);
            Assert.True((await profile.GetAvailability(_httpClient, configuration.CurrentValue, CancellationToken.None)).Available);
            reread.Remove(profile);
        }
        finally
        {
            // If no file existed before, the one the test created is removed.
            if (before is null) File.Delete(file);
            else File.WriteAllBytes(file, before);
        }
    }
}
