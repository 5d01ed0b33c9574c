/*
 * Carries the outcome of playing a table chapter: a message kind, the next playback, an error code
 * and the last cell played. Only LastPlayCell is written to JSON, so a deserialized result keeps
 * default values for the other three.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using Cydevex.Extensions.Collections.Bidimensional;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Table;

/// <summary>
/// テーブル章の再生結果です。
/// </summary>
public sealed record TablePlayResult
{
    [JsonConstructor]
    [SetsRequiredMembers]
    public TablePlayResult(Position2D? LastPlayCell)
    {
        this.LastPlayCell = LastPlayCell;
    }

    /// <summary>
    /// Sets every property, and SetsRequiredMembers lets callers skip an object initializer for the
    /// required LastPlayCell.
    /// </summary>
    [SetsRequiredMembers]
    public TablePlayResult(PlaybackMessageKind message, NextPlayback nextPlayback, PlaybackResultErrorCode errorCode, Position2D? LastPlayCell)
    {
        Message = message;
        NextPlayback = nextPlayback;
        ErrorCode = errorCode;
        this.LastPlayCell = LastPlayCell;
    }

    [JsonIgnore]
    public PlaybackMessageKind Message { get; init; }

    [JsonIgnore]
    public NextPlayback NextPlayback { get; init; }

    [JsonIgnore]
    public PlaybackResultErrorCode ErrorCode { get; init; }

    /// <summary>
    /// 最後に再生した再生線の<see cref="Position2D"/>
    /// </summary>
    [JsonPropertyName("LastPlayCell")] public required Position2D? LastPlayCell { get; init; }
}
