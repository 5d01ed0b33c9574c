/*
 * Opens the recording dialog for one document range to record.
 */
namespace Cydevex.JukeDoX4.Recording;

/// <summary>
/// 録音ダイアログを表示します。
/// </summary>
public interface IRecordingDialogService
{
    void Show(IRecordingSource source);
}
