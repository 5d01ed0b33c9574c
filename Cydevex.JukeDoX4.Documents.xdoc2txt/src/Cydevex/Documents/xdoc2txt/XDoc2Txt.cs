using System.IO;
using System.Runtime.InteropServices;

namespace Cydevex.Documents.xdoc2txt;

/// <summary>
/// xdoc2txt ライブラリ(xd2txlib.dll)でファイルからテキストを取り出します。
/// </summary>
public sealed class XDoc2Txt
{
    /// <summary>
    /// xdoc2txt が読める文書の拡張子
    /// </summary>
    /// <remarks>
    /// EPUB is left out: the EPUB loaders key a book by its root file, so a whole-file origin from
    /// here would open every book a second time as a separate item.
    /// </remarks>
    private static readonly HashSet<string> SupportedExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".doc", ".docx", ".docm", ".xls", ".xlsx", ".xlsm", ".ppt", ".pptx", ".pptm", ".rtf", ".pdf",
        ".jaw", ".jtw", ".jbw", ".juw", ".jfw", ".jvw", ".jtd", ".jtt", ".oas", ".oa2", ".oa3", ".bun",
        ".wj2", ".wj3", ".wk3", ".wk4", ".123", ".wri", ".mht", ".mhtml", ".htm", ".html", ".eml",
        ".sxw", ".sxc", ".sxi", ".sxd", ".odt", ".ods", ".odp", ".odg", ".xdw", ".xps",
    };

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int ExtractTextExFunction(
        [MarshalAs(UnmanagedType.BStr)] string fileName,
        bool property,
        [MarshalAs(UnmanagedType.BStr)] string options,
        out IntPtr fileText);

    private readonly ExtractTextExFunction _extractTextEx;

    /// <summary>
    /// ライブラリを読み込みます。読み込めない場合は例外を投げます。
    /// </summary>
    public XDoc2Txt(string dllPath)
    {
        var library = NativeLibrary.Load(dllPath);
        _extractTextEx = Marshal.GetDelegateForFunctionPointer<ExtractTextExFunction>(NativeLibrary.GetExport(library, "ExtractTextEx"));
    }

    /// <summary>
    /// 拡張子から xdoc2txt で読めるファイルかどうかを判定します。
    /// </summary>
    public static bool IsSupported(string path) => SupportedExtensions.Contains(Path.GetExtension(path));

    /// <summary>
    /// ファイルのテキストを取り出します。文書のプロパティは含めません。
    /// </summary>
    public string ExtractTextEx(string path, XDoc2TxtOption option)
    {
        if (_extractTextEx(path, false, "", out var text) < 0)
        {
            throw new IOException($"{path} からテキストを取り出せませんでした。");
        }

        // The library allocates the text; it is freed here once copied.
        try
        {
            return Marshal.PtrToStringBSTR(text);
        }
        finally
        {
            Marshal.FreeBSTR(text);
        }
    }
}
