using System.Runtime.CompilerServices;
using ZLogger;

namespace Cydevex.Extensions.Logging;

/// <summary>
/// 呼び出し元のメンバー名、ファイル名、行番号を保持する構造体
/// </summary>
/// <param name="MemberName">メンバー名</param>
/// <param name="FilePath">ファイル名</param>
/// <param name="LineNumber">行番号</param>
public readonly record struct CallerInfo(
    [CallerMemberName] string MemberName = "",
    [CallerFilePath] string FilePath = "",
    [CallerLineNumber] int LineNumber = -1)
{
    /// <summary>
    /// Called with no arguments, the compiler fills these parameters at the call site of Here, so
    /// the result records where Here was called from.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static CallerInfo Here
        (
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string filePath = "",
        [CallerLineNumber] int lineNumber = -1
        )
        => new (memberName, filePath, lineNumber);

    /// <summary>
    /// 1行に出力するための文字列を返す。
    /// </summary>
    public override string ToString()
        => $"[{MemberName}]@{FilePath}:{LineNumber}";
}
