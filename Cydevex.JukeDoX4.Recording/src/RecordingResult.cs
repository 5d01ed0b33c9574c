namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// 録音の結果です。Saved は録音したファイルまたはフォルダーです。
/// </summary>
public sealed record RecordingResult(bool Completed, bool Canceled, bool Recorded, string? Saved);
