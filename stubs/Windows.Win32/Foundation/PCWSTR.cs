// Stands in for the CsWin32 output: Windows.Win32.Foundation.PCWSTR (a pointer to a constant null-terminated UTF-16 string).
namespace Windows.Win32.Foundation;

public readonly unsafe struct PCWSTR
{
    public readonly char* Value;

    public PCWSTR(char* value) => Value = value;

    public static implicit operator PCWSTR(char* value) => new(value);

    /// <summary>
    /// The number of characters up to the first null character.
    /// </summary>
    public int Length
    {
        get
        {
            if (Value is null) return 0;
            var p = Value;
            while (*p != '\0') p++;
            return checked((int)(p - Value));
        }
    }

    public override string? ToString() => Value is null ? null : new string(Value);
}
