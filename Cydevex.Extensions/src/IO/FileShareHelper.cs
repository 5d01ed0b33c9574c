/*
 * Waits until a file can be opened with a given mode, access and share setting. Both entry points
 * require the file to exist, start a token that cancels itself after the timeout, and poll the
 * same open loop; the async one runs the loop on the thread pool. Each failure is logged, and both
 * entry points return false on timeout or error.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.IO;

[Logging("StaticLogger", "_logger")]
public static class FileShareHelper
{
    /// <summary>
    /// Shared by every method here. Because of the ?. after OnError(), an entry is written only
    /// when OnError() returns a logger.
    /// </summary>
    [IgnoreDataMember]
    static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(FileShareHelper));

    /// <summary>
    /// If the token expires before Task.Run starts the work, the cancellation exception is caught
    /// and logged, and the method returns false.
    /// </summary>
    public static async Task<bool> WaitOtherProcessFileCloseAsync(string file, int timeOut = 5000,
        FileMode fileMode = FileMode.Open,
        FileAccess fileAccess = FileAccess.ReadWrite, FileShare fileShare = FileShare.None)
    {
        if (File.Exists(file) is false) throw new FileNotFoundException();
        CancellationTokenSource cts = new CancellationTokenSource();
        cts.CancelAfter(timeOut);

        try
        {
            return await Task.Run(() =>
                WaitOtherProcessFileCloseCore(file, fileMode, fileAccess, fileShare, cts.Token), cts.Token);
        }
        catch (Exception ex)
        {
            StaticLogger.OnError()?.ZLogError(ex, $"{nameof(WaitOtherProcessFileCloseAsync)}");
        }

        return false;
    }

    public static bool WaitOtherProcessFileClose(string file, int timeOut = 1000, FileMode fileMode = FileMode.Open,
        FileAccess fileAccess = FileAccess.ReadWrite, FileShare fileShare = FileShare.None)
    {
        if (File.Exists(file) is false) throw new FileNotFoundException();
        CancellationTokenSource cts = new CancellationTokenSource();
        cts.CancelAfter(timeOut);

        try
        {
            return WaitOtherProcessFileCloseCore(file, fileMode, fileAccess, fileShare, cts.Token);
        }
        catch (Exception ex)
        {
            StaticLogger.OnError()?.ZLogError(ex, $"{nameof(WaitOtherProcessFileClose)}");
        }

        return false;
    }

    static bool WaitOtherProcessFileCloseCore(string file, FileMode fileMode, FileAccess fileAccess,
        FileShare fileShare, CancellationToken token)
    {
        // Retries at once with no pause between attempts. Cancellation is checked before each
        // attempt.
        while (true)
        {
            if (token.IsCancellationRequested) return false;

            try
            {
                // The stream is disposed as the method returns, so success only shows that the
                // open is possible; no handle stays open.
                using var fs = File.Open(file, fileMode, fileAccess, fileShare);
                return true;
            }
            catch (Exception ex)
            {
                StaticLogger.OnError()?.ZLogError(ex, $"{nameof(WaitOtherProcessFileCloseCore)}");
            }
        }
    }
}
