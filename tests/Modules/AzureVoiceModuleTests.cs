using System.Text.Json;
using AzureSpeech.Server;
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
    private const string Key = "azure-voice-page-key";
    private readonly string _dir = Directory.CreateTempSubdirectory("azure042-").FullName;
    private readonly AzureSpeechServer _server = new(Key);
    private readonly HttpClient _httpClient = new();

    public AzureVoiceModuleTests() => _server.Start();

    public void Dispose()
    {
        _server.Dispose();
        _httpClient.Dispose();
        Directory.Delete(_dir, true);
    }

    [Theory]
    [InlineData(Key, "現在の設定は利用可能です。保存が可能です。")]
    [InlineData("wrong-key", "接続設定に問題があります。保存できません。")]
    public async Task A_new_connection_is_checked_against_the_service_before_it_can_be_saved(string key, string last)
    {
        var registry = new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions());
        var configuration = new AzureVoiceConfigurationOwner(registry) { Format = "riff-24khz-16bit-mono-pcm" };
        using var profiles = new AzureVoiceCloudProfiles(configuration);
        using var option = new AzureVoiceOptionOwner(registry, new AzureVoiceProvider());
        using var editor = new AzureVoiceEditViewModel(profiles, _httpClient, option, configuration);
        editor.Name.Value = "検証用の接続";
        editor.AccessTokenEndPoint.Value = _server.AccessTokenEndPoint;
        editor.ListVoiceEndPoint.Value = _server.ListVoicesEndPoint;
        editor.SynthesizeEndPoint.Value = _server.SynthesizeEndPoint;
        editor.AccessKey.Value = key;

        editor.Validate.Execute();

        for (var i = 0; i < 200 && !editor.ValidateErrors.Contains(last); i++) await Task.Delay(50);
        Assert.Contains(last, editor.ValidateErrors);
    }
}
