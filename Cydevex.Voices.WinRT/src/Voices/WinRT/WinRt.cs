/*
 * Registers the WinRT text-to-speech engine's services in a dependency-injection container. The
 * function lock, JSON-backed settings, token handler, voice registry, synthesizer and test-play
 * helper are all added in one call.
 */
using DotNext;
using DotNext.Buffers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Reactive.Bindings;
using Cydevex.Extensions.Audio;
using Cydevex.Extensions.Audio.Wave;
using Cydevex.Extensions.Ioc;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Options;
using Cydevex.Extensions.Reactive;
using Cydevex.Extensions.Threading;
using Cydevex.Voices.Playback;
using Cydevex.Voices.Setting;
using Cydevex.Voices.TokenHandlers;
using Cydevex.Voices.WinRT.Synthesize;
using Windows.Media.SpeechSynthesis;
using Windows.Storage.Streams;
using ZLogger;

namespace Cydevex.Voices.WinRT;

/// <summary>
/// WinRTのTTSサービスに関連する
/// </summary>
public static class WinRt
{
	/// <summary>
	/// WinRT TTS エンジンをサービスコンテナーに設定するメソッド
	/// </summary>
	/// <param name="serviceCollection">サービスコンテナー</param>
	/// <typeparam name="TServiceCollection">サービスコンテナーの型</typeparam>
	/// <returns>サービスコンテナー</returns>
	public static TServiceCollection AddWinRtVoice<TServiceCollection>(this TServiceCollection serviceCollection) where TServiceCollection : IServiceCollection
	{
		// TryAdd keeps any IWinRtFunctionLock registered earlier, so WinRtFunctionLock is only the
		// fallback.
		serviceCollection.TryAddSingleton<IWinRtFunctionLock, WinRtFunctionLock>();
		serviceCollection.AddJsonOption<WinRtSetting, WinRtSettingOwner>();
		serviceCollection.AddSingletonMany<WinRtVoiceTokenHandler, ITokenHandler>();
		serviceCollection.AddSingletonMany<WinRtVoiceRegistry, IVoiceProvider>();
		// Registered as a singleton, so every consumer resolving it from this container shares one
		// instance.
		serviceCollection.AddSingleton<WinRtSynthesizer>();
		serviceCollection.AddSingleton<WinRtVoiceTestPlay>();
		// Returns the same collection as the caller's own type, so registration calls can be
		// chained.
		return serviceCollection;
	}
}
