/*
 * Describes one dongle record as a single shape for two wire formats: MessagePack reads it by
 * numeric key and JSON by snake_case name, while dates stay as raw strings and are parsed only on
 * demand.
 */
using System;
using System.Text.Json.Serialization;
using MessagePack;

namespace Cydevex.JukeDoX4.Authentication.Types
{
    [MessagePackObject]
    public sealed record Dongle
    {
        /// <summary>
        /// MessagePack matches members by these integer keys rather than by name, so renumbering or
        /// reusing a key breaks reading data written earlier.
        /// </summary>
        [Key( 0)]
        [JsonPropertyName( "id"            ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public int Id { get; init; } = -1;

        [Key( 1)]
        [JsonPropertyName( "uid"           ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public int Uid { get; init; }

        [Key( 2)]
        [JsonPropertyName( "hid"           ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public int Hid { get; init; }

        [Key( 3)]
        [JsonPropertyName( "grade_uuid_hex"), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public string GradeUuidHex { get; init; } = "";

        [Key( 4)]
        [JsonPropertyName( "expiration"    ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public string Expiration { get; init; } = "";

        [Key( 5)]
        [JsonPropertyName( "created_at"    ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public string Created { get; init; } = "";

        [Key( 6)]
        [JsonPropertyName( "updated_at"    ), JsonIgnore( Condition = JsonIgnoreCondition.Never )]
        public string Updated { get; init; } = "";

        /// <summary>
        /// With no JsonIgnore Never here, whether Grade is written follows the serializer options'
        /// ignore settings.
        /// </summary>
        [Key( 7)]
        [JsonPropertyName( "grade"         )]
        public Grade Grade { get; init; }


        /// <summary>
        /// Parsed from the string with the current culture on each access; an empty or unparsable
        /// value yields null.
        /// </summary>
        [IgnoreMember, JsonIgnore]
        public DateTime? ExpirationDateTime => DateTime.TryParse( Expiration, out var date ) ? date : null;

        [IgnoreMember, JsonIgnore]
        public DateTime? CreatedDateTime    => DateTime.TryParse( Created   , out var date ) ? date : null;
    }
}
