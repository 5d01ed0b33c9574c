/*
 * String constants naming the recording-finished notification and its message and path arguments.
 */
namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// 録音完了の通知に付ける引数の名前と値です。
/// </summary>
public static class RecordingNotification
{
    public const string MessageKey = "message";

    public const string PathKey = "path";

    public const string RecordingFinished = "recordingFinished";
}
