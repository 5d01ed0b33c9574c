using System.Runtime.InteropServices;

namespace Cydevex.Extensions.Windows.IO.FileSystem.Interop;

/// <summary>
/// シェルリンク (CLSID_ShellLink) の COM オブジェクト
/// </summary>
[ComImport]
[Guid("00021401-0000-0000-C000-000000000046")]
internal class ShellLinkObject {
}
