/*
 * Win32 size limits and IShellLink GetPath flags shared by the shell-link interop code.
 */
namespace Cydevex.Extensions.Windows.IO.FileSystem.Interop;

/// <summary>
/// 定数群
/// </summary>
internal static class Constants {
    internal const int MAX_PATH = 260;
    internal const uint SLGP_SHORTPATH = 0x1;
    internal const uint SLGP_UNCPRIORITY = 0x2;
    internal const uint SLGP_RAWPATH = 0x4;
}
