/*
 * Exposes whether the build defines DEBUG: the static constructor passes IsDebug by reference to a
 * Conditional method, whose call is dropped in other builds, leaving the field false.
 */
using System.Diagnostics;

namespace Cydevex.Extensions.Share;

/// <summary>
/// ビルドに関連する情報を管理するクラスです。
/// </summary>
internal static class Build
{
    /// <summary>
    /// プロジェクトがデバッグモードでビルドされているかどうかを示す値です。
    /// <c>true</c>の場合、プロジェクトはデバッグモードです。
    /// </summary>
    public static readonly bool IsDebug;

    [Conditional("DEBUG")]
    static void InitIsDebug(ref bool isDebug)
    {
        isDebug = true;
    }
    static Build()
    {
        InitIsDebug(ref IsDebug);
    }
}
