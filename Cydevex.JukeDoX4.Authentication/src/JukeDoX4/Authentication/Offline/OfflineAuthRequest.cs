using MessagePack;
using Cydevex.JukeDoX4.Authentication.HTTP;

namespace Cydevex.JukeDoX4.Authentication.Offline;

/// <summary>
/// オフライン認証請求ファイル
/// </summary>
public static class OfflineAuthRequest
{
    /// <summary>
    /// The request is written as MessagePack with property names as keys, the form LicenseRequest
    /// is marked for.
    /// </summary>
    public static byte[] Encode(LicenseRequest request) => MessagePackSerializer.Serialize(request);
}
