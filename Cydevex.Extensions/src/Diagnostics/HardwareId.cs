/*
 * Holds a hash kind and a Base64 hash, serialized with the kind written as its enum name, and
 * renders them as display name plus hash or as a hex computer id.
 */
using System.Text.Json.Serialization;
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.Extensions.Diagnostics;

/// <summary>
/// コンピュータ固有の値から生成したハードウェアID
/// </summary>
public sealed record HardwareId(
    [property: JsonConverter(typeof(JsonStringEnumConverter))]
    [property: JsonPropertyName("Kind")]
    HardwareIdKind Kind,
    [property: JsonPropertyName("Base64Hash")]
    string Base64Hash)
{
    public string ToComputerId()
    {
        var bytes = Convert.FromBase64String(Base64Hash);
        // Resize cuts longer hashes and zero-pads shorter ones to 16 bytes, so the id is always 32
        // hex digits.
        Array.Resize(ref bytes, 16);
        return BitConverter.ToString(bytes).Replace("-", "");
    }

    /// <summary>
    /// ハードウェアIDを "MACAddress-bslARgi7XpsBhVpLA0d189krI0Tv+SwEVYPQtHhJZU4=" のように文字列化
    /// </summary>
    /// <returns>ハードウェアIDを文字列化したもの</returns>
    public override string ToString()
    {
        return $"{Kind.GetDisplayName()}-{Base64Hash}";
    }
}
