using MessagePack;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.JukeDoX4.Authentication.Offline;

/// <summary>
/// オフライン認証ファイル(サポートから受け取る応答)
/// </summary>
[Logging("StaticLogger", "_logger")]
[MessagePackObject]
public sealed partial record OfflineAuthResponse
{
    [SerializationConstructor]
    public OfflineAuthResponse(License3 license, byte[] source)
    {
        License = license;
        Source = source;
    }

    [Key(0)]
    public License3 License { get; }

    /// <summary>
    /// The file content the licence was read from, kept so that a cached response is verified
    /// again when it is loaded.
    /// </summary>
    [Key(1)]
    public byte[] Source { get; }

    /// <summary>
    /// 応答ファイルを復号・検証する。
    /// </summary>
    /// <returns>Null when the file cannot be verified as issued for this computer id.</returns>
    public static OfflineAuthResponse? Decrypt(byte[] data, string? computerId)
    {
        // The issuer's file format and the means of verifying that a file was issued by the
        // support desk are not part of this code, so no file can be verified and none is accepted.
        StaticLogger.OnWarning()?.ZLogWarning($"オフライン認証ファイルを検証できません。");
        return null;
    }
}
