/*
 * Return codes of the synthesis library, with a check that turns failures into exceptions: zero
 * and one pass, negative values are errors.
 */
namespace Cydevex.Voices.FS.Interop;

/// <summary>
/// 音声合成ライブラリの戻り値
/// </summary>
public enum FsResult
{
    ATTS_RESULT_OK = 0,
    /// <summary>
    /// 生成する音声データが残っている
    /// </summary>
    ATTS_RESULT_CONTINUE = 1,
    ATTS_RESULT_ERR_PARAM = -1,
    ATTS_RESULT_ERR_HANDLE = -2,
    ATTS_RESULT_ERR_FILE = -3,
    ATTS_RESULT_ERR_NOT_READY = -4,
    ATTS_RESULT_ERR_EXIST = -5,
    ATTS_RESULT_ERR_NOT_FOUND = -6,
}

public static class FsResultExtension
{
    /// <summary>
    /// 成功・継続以外の戻り値で例外を送出する。
    /// </summary>
    public static void Check(this FsResult result)
    {
        // CONTINUE passes as well, so a loop that keeps calling while CONTINUE comes back is not
        // stopped by Check.
        if (result is FsResult.ATTS_RESULT_OK or FsResult.ATTS_RESULT_CONTINUE) return;
        throw new InvalidOperationException($"音声合成ライブラリの呼び出しに失敗しました。{result}");
    }
}
