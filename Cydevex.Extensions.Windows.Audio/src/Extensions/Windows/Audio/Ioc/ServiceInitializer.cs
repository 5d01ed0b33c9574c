/*
 * Registers four ICodec implementations as singletons; AddNAudio only delegates to
 * AddCodecRegistry, and both return the collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Cydevex.Extensions.Audio.Recording;
using Cydevex.Extensions.Windows.Audio.Recording;

namespace Cydevex.Extensions.Windows.Audio.Ioc;

public static class ServiceInitializer
{
    public static IServiceCollection AddNAudio(this IServiceCollection collection)
    {
        collection.AddCodecRegistry();
        return collection;
    }

    public static IServiceCollection AddCodecRegistry(this IServiceCollection collection)
    {
        // Resolving IEnumerable<ICodec> yields all four in this order, while resolving a single
        // ICodec yields the last one registered, Wav.
        collection.AddSingleton<ICodec, MediaFoundationAacCodec>();
        collection.AddSingleton<ICodec, MediaFoundationMp3Codec>();
        collection.AddSingleton<ICodec, MediaFoundationWmaCodec>();
        collection.AddSingleton<ICodec, Wav>();
        return collection;
    }
}
