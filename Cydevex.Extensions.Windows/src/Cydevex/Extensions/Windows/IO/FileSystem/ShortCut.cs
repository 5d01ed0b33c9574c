/*
 * Resolves a Windows shortcut (.lnk) to its target path through the shell's COM link object. The
 * object is loaded from the file through IPersistFile, resolved without UI, and then asked for its
 * path; the COM object is released in every exit path through the try.
 */
using System.Runtime.InteropServices;
using Cydevex.Extensions.Windows.IO.FileSystem.Interop;

namespace Cydevex.Extensions.Windows.IO.FileSystem;

internal static class ShortCut {
    /// <summary>
    /// ショートカットファイルのターゲットを取得します。
    /// </summary>
    /// <param name="file">ショートカットファイル</param>
    /// <returns>ターゲットの絶対パス</returns>
    /// <exception cref="InvalidOperationException">アンマネージドのオブジェクトの操作に失敗しました。</exception>
    /// <exception cref="COMException">COM 操作でエラーが発生しました。</exception>
    /// <seealso href="https://docs.microsoft.com/ja-jp/windows/win32/shell/links?redirectedfrom=MSDN#resolving-a-shortcut"/>
    public static string? GetTarget(string file) {
        // Returns null when the COM object does not expose IShellLinkW, before the try, so nothing
        // needs releasing.
        if (new ShellLinkObject() is not IShellLinkW shellLink) return null;

        try {
            // .lnkオブジェクト生成
            if (shellLink is not System.Runtime.InteropServices.ComTypes.IPersistFile persist) return null;
            persist.Load(file, 0x0); // path(for .lnk)
            // .lnkオブジェクト検証
            var flag = CreateFlag();
            // There is no owner window; CreateFlag adds no-UI mode and a timeout so resolution
            // cannot block on a dialog.
            shellLink.Resolve(nint.Zero, flag);

            // ターゲットパス取得
            var path = new System.Text.StringBuilder(Constants.MAX_PATH, Constants.MAX_PATH);
            var data = new WIN32_FIND_DATAW();
            shellLink.GetPath(path, path.Capacity, ref data, Constants.SLGP_UNCPRIORITY);
            return path.ToString();
        }
        finally {
            // Runs after the early null return for a missing IPersistFile as well as after
            // exceptions from Load or Resolve.
            Marshal.ReleaseComObject(shellLink);
        }
    }

    private static uint CreateFlag() {
        const SLR slr = SLR.SLR_NO_UI | SLR.SLR_ANY_MATCH;
        var flag = (uint)slr;
        if ((slr & SLR.SLR_NO_UI) is SLR.SLR_NO_UI)
            flag |= 250u << 16;

        return flag;
    }
}
