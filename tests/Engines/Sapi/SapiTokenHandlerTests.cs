/*
 * Registers the shared settings, the tag lock, the voice option and the SAPI and mute data store
 * providers, then adds the SAPI voice services. The first test resolves SapiTokenHandler and
 * checks that one token holding two sentences yields one audio item per sentence. The second test
 * checks that SapiSetting maps the slowest shared speed to SAPI speed 0.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;
using Prism.Ioc;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Text.Tags;
using Cydevex.Extensions.WPF.Prism.Ioc;
using Cydevex.Voices.Dictionary.Mute;
using Cydevex.Voices.Dictionary.Sapi;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Sapi;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;

namespace JukeDoX4.Tests.Engines;

/// <summary>
/// SAPI speech itself is a Windows component; this follows the handler up to the synthesizer.
/// </summary>
public sealed class SapiTokenHandlerTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-sapi-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task HandlerGivesOneAudioItemPerSentence()
    {
        var container = new DryIocContainerExtension();
        container.ServiceCollection(services =>
        {
            services.AddSingleton(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()));
            services.AddSingleton<ITagFunctionLock, DefaultTagFunctionLock>();
            services.AddJsonOption<VoiceOption, VoiceOptionOwner>();
            services.AddSingleton<SapiDataStoreProvider>();
            services.AddSingleton<MuteDataStoreProvider>();
            services.AddSingleton<LanguageVoiceProvider>();
            services.AddSapiVoice();
        });
        var handler = container.Resolve<SapiTokenHandler>();

        var items = new List<string>();
        // The tokens of each audio item are joined back into text, so the list shows where the
        // input was split, after each 。.
        await foreach (var audio in handler.Handle(new[] { new ReadingToken("一文目です。二文目です。") }, new TokenHandlerState(), CancellationToken.None))
        {
            items.Add(string.Concat(audio.Tokens.Select(x => x.StringSegment.Value)));
        }

        Assert.Equal(["一文目です。", "二文目です。"], items);
    }

    [Fact]
    public void SlowestSharedSpeedGivesTheSlowestSapiSpeed()
    {
        // Speed -1 with UseSpeed set is the slowest shared value, and Apply turns it into SAPI
        // speed 0.
        Assert.Equal(0, new SapiSetting().Apply(new VoiceOption { UseSpeed = true, Speed = -1f }).Speed);
    }
}
