/*
 * Copies a struct into a one-element array and reinterprets that array as the value's raw bytes.
 */
using System.Runtime.InteropServices;

namespace Cydevex.Extensions;

public static class MemoryHelper
{
    public static ReadOnlySpan<byte> ToBytes<T>(this T self) where T : struct
    {
        return MemoryMarshal.AsBytes((ReadOnlySpan<T>)new[] { self });
    }
}
