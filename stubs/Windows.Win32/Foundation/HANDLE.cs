// Stands in for the CsWin32 output: Windows.Win32.Foundation.HANDLE.
namespace Windows.Win32.Foundation;

/// <summary>
/// Lacks the generated IsNull, Null and IntPtr conversions.
/// </summary>
public readonly struct HANDLE : IEquatable<HANDLE>
{
    public readonly nint Value;

    public HANDLE(nint value) => Value = value;

    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

    public bool Equals(HANDLE other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HANDLE other && Equals(other);

    public override int GetHashCode() => Value.GetHashCode();
}
