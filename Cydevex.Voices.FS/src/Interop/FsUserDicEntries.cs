/*
 * Reads the word list that FindWord returns by following each record's Next pointer, and frees the
 * list from its head on Dispose.
 */
using System.Runtime.InteropServices;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.Voices.FS.Interop;

/// <summary>
/// 辞書検索の結果。一覧は構築時に読み取るので、破棄した後も <see cref="Items"/> は使える。
/// キーは各単語の構造体へのポインタで、削除に使えるのは破棄するまでの間。
/// </summary>
public sealed class FsUserDicEntries : IDisposable
{
    private readonly FsDll _dll;
    private readonly nint _list;

    public FsUserDicEntries(FsDll dll, nint list, int count)
    {
        _dll = dll;
        _list = list;
        var items = new List<KeyValuePair<nint, TATTSLngDicWordA>>(count);
        var key = list;
        // Stops at count or at a zero pointer, whichever comes first: with count 3 and a zero Next
        // in the second record, two items are read.
        for (var i = 0; i < count && key != 0; i++)
        {
            var word = Marshal.PtrToStructure<TATTSLngDicWordA>(key);
            items.Add(new(key, word));
            key = word.Next;
        }
        Items = items;
    }

    public IReadOnlyList<KeyValuePair<nint, TATTSLngDicWordA>> Items { get; }

    public void Dispose()
    {
        if (_list != 0) _dll.ATTS_free(_list);
    }
}
