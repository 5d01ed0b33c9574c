/*
 * Mirrors the Win32 file search record for P/Invoke, with sequential layout and Unicode strings,
 * so both names marshal as fixed-size inline UTF-16 buffers.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Cydevex.Extensions.Windows.IO.FileSystem.Interop;

/// <summary>
/// ファイル検索データ (WIN32_FIND_DATAW)
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct WIN32_FIND_DATAW {
    public uint dwFileAttributes;
    public FILETIME ftCreationTime;
    public FILETIME ftLastAccessTime;
    public FILETIME ftLastWriteTime;
    /// <summary>
    /// The file size is split into two 32-bit halves, combined as (high &lt;&lt; 32) | low; for
    /// example high 1 and low 0 give 4294967296 bytes.
    /// </summary>
    public uint nFileSizeHigh;
    public uint nFileSizeLow;
    public uint dwReserved0;
    public uint dwReserved1;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MAX_PATH)]
    public string cFileName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
    public string cAlternateFileName;
}
