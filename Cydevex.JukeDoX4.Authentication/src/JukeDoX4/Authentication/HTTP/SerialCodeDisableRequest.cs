/*
 * Request that names a serial code to disable and, optionally, the time from which the disabling
 * takes effect.
 */
using System;
using System.Text.Json.Serialization;
using MessagePack;

namespace Cydevex.JukeDoX4.Authentication.HTTP;

/// <summary>
/// JsonIgnoreCondition.Never keeps disable_from in the JSON output, written as null when it is
/// unset.
/// </summary>
[MessagePackObject(true)]
public sealed record SerialCodeDisableRequest
{
    /// <summary>シリアルコード</summary>
    [JsonPropertyName("serial_code")]
    public string SerialCode { get; init; } = "";

    /// <summary>無効確定日時</summary>
    [JsonPropertyName("disable_from")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public DateTimeOffset? DisableFrom { get; init; }
}
