/*
 * Mirrors a native user-dictionary word as a packed, singly linked list node with ANSI string
 * pointers, and turns each node into a VoiceDictionaryEntry.
 */
using Cydevex.Voices.FS.Dictionary;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cydevex.Voices.FS.Parameters;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TATTSLngDicWordA
{
    [MarshalAs(UnmanagedType.LPStr)]
    public string notation;
    [MarshalAs(UnmanagedType.LPStr)]
    public string phonetic;
    [MarshalAs(UnmanagedType.U4)]
    public UserDicWordKind kind;
    public IntPtr Next;

    public TATTSLngDicWordA? GetNext()
    {
        // A zero Next pointer ends the list; otherwise the following node is copied out of native
        // memory into a new struct.
        if (Next == IntPtr.Zero) return null;
        return Marshal.PtrToStructure<TATTSLngDicWordA>(Next);
    }

    public VoiceDictionaryEntry GenVoiceDictionaryEntry()
    {
        // Null native strings become empty strings, so the entry never carries null text.
        return new VoiceDictionaryEntry(notation ?? "", phonetic ?? "", kind);
    }
}
