/*
 * Declares the COM IShellLinkW interface under its interface ID, so a shell link object can be
 * cast to it to read or set its target, description, working directory, arguments, hotkey, show
 * command and icon, and to resolve the link.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Cydevex.Extensions.Windows.IO.FileSystem.Interop;

/// <summary>
/// シェルリンクのインターフェイス (IShellLinkW)
/// </summary>
/// <remarks>COM の vtable 順に宣言しているため、メソッドの順序は変更できません。</remarks>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("000214F9-0000-0000-C000-000000000046")]
internal interface IShellLinkW {
    /// <summary>
    /// Getters that return text fill a StringBuilder given by the caller; cch passes its capacity
    /// in characters.
    /// </summary>
    void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, ref WIN32_FIND_DATAW pfd, uint fFlags);
    void GetIDList(out nint ppidl);
    void SetIDList(nint pidl);
    void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
    void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
    void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
    void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
    void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
    void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
    void GetHotkey(out short pwHotkey);
    void SetHotkey(short wHotkey);
    void GetShowCmd(out int piShowCmd);
    void SetShowCmd(int iShowCmd);
    /// <summary>
    /// piIcon receives the icon's index within the file named in pszIconPath.
    /// </summary>
    void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
    void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
    void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
    /// <summary>
    /// hwnd is the window that owns any UI shown while resolving; fFlags controls how the target is
    /// searched for.
    /// </summary>
    void Resolve(nint hwnd, uint fFlags);
}
