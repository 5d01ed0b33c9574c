/*
 * Maps one serial code record to and from JSON, giving each property its snake_case key;
 * SerialCode defaults to an empty string when the key is absent.
 */
using System;
using System.Text.Json.Serialization;

namespace Cydevex.JukeDoX4.Authentication.Types
{
    public sealed record License3SerialCode
    {
        [JsonPropertyName("id")]
        public int Id { get; init; }

        [JsonPropertyName("serial_code")]
        public string SerialCode { get; init; } = "";

        /// <summary>
        /// This is never skipped on write, so a null value is still emitted as null.
        /// </summary>
        [JsonPropertyName("disabled_at")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        public DateTimeOffset? DisabledAt { get; init; }

        [JsonPropertyName("created_at")]
        public DateTimeOffset CreatedAt { get; init; }

        [JsonPropertyName("updated_at")]
        public DateTimeOffset UpdatedAt { get; init; }
    }
}
