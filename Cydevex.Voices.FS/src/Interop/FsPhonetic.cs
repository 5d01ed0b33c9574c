/*
 * Copies a phonetic buffer owned by the library into managed bytes, frees it, and decodes it with
 * code page 932.
 */
using System.Text;

namespace Cydevex.Voices.FS.Interop;

/// <summary>
/// 発音記号列。ライブラリが確保した Shift JIS の文字列を読み取り、その場で解放する。
/// </summary>
public sealed class FsPhonetic
{
    public FsPhonetic(FsDll dll, nint phonetic, nint size, int isEmoji)
    {
        var bytes = new byte[size];
        // A zero pointer skips both the copy and the free.
        if (phonetic != 0)
        {
            System.Runtime.InteropServices.Marshal.Copy(phonetic, bytes, 0, bytes.Length);
            dll.ATTS_free(phonetic);
        }
        PhoneticString = Encoding.GetEncoding(932).GetString(bytes);
        IsEmoji = isEmoji != 0;
    }

    public string PhoneticString { get; }

    public bool IsEmoji { get; }
}
