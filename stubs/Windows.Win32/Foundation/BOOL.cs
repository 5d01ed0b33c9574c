// Stands in for the CsWin32 output: Windows.Win32.Foundation.BOOL (the 32-bit Win32 BOOL).
namespace Windows.Win32.Foundation;

public readonly struct BOOL
{
    private readonly int _value;

    public BOOL(bool value) => _value = value ? 1 : 0;

    public static implicit operator bool(BOOL value) => value._value != 0;

    public static implicit operator BOOL(bool value) => new(value);
}
