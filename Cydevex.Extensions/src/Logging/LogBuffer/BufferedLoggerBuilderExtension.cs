/*
 * Registers a logging provider that passes ZLogger entries through a BufferedLogProcessor into the
 * shared LogBuffer, resolving the buffer from the container and binding ZLoggerOptions from
 * configuration.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using ZLogger;
using ZLogger.Providers;

namespace Cydevex.Extensions.Logging.LogBuffer;

public static class BufferedLoggerBuilderExtension
{
    public static ILoggingBuilder AddBuffered(this ILoggingBuilder builder)
    {
        builder.AddConfiguration();
        // Registers the shared instance, so the container's LogBuffer is LogBuffer.Instance.
        builder.Services.AddSingleton(LogBuffer.Instance);
        // The factory runs once, when the singleton provider is first resolved; the processor it
        // creates disposes the buffer it is given when the processor itself is disposed.
        builder.Services.Add(ServiceDescriptor
            .Singleton<ILoggerProvider, ZLoggerLogProcessorLoggerProvider>(x =>
                new ZLoggerLogProcessorLoggerProvider(new BufferedLogProcessor(x.GetRequiredService<LogBuffer>()), new ZLoggerOptions())));
        // Lets ZLoggerOptions bind from this provider's configuration section.
        LoggerProviderOptions.RegisterProviderOptions<ZLoggerOptions, ZLoggerLogProcessorLoggerProvider>(builder.Services);

        return builder;
    }
}
