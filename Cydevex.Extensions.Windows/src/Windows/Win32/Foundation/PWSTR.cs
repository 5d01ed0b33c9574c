namespace Windows.Win32.Foundation;
using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

/// <summary>
/// Represents a null-terminated character string.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
[DebuggerDisplay("{Value}")]
internal readonly unsafe struct PWSTR : IEquatable<PWSTR>
{
    /// <summary>
    /// The pointer to the null-terminated string.
    /// </summary>
    internal readonly char* Value;

    /// <summary>
    /// Initializes a new instance of the <see cref="PWSTR"/> struct.
    /// </summary>
    internal PWSTR(char* value) => this.Value = value;

    /// <inheritdoc />
    public static implicit operator char*(PWSTR value) => value.Value;

    /// <inheritdoc />
    public static implicit operator PWSTR(char* value) => new(value);

    /// <inheritdoc />
    public static bool operator ==(PWSTR left, PWSTR right) => (nint)left.Value == (nint)right.Value;

    /// <inheritdoc />
    public static bool operator !=(PWSTR left, PWSTR right) => !(left == right);

    /// <inheritdoc />
    public bool Equals(PWSTR other) => Value == other.Value;

    /// <inheritdoc />
    public override bool Equals([NotNullWhen(true)] object? obj) => obj is PWSTR d && Equals(d);

    /// <inheritdoc />
    public override int GetHashCode() => unchecked((int)Value);

    /// <inheritdoc />
    public override string ToString() => new PCWSTR(Value).ToString();

    /// <inheritdoc/>
    public static implicit operator PCWSTR(PWSTR value) => new(value.Value);

    /// <inheritdoc cref="PCWSTR.Length" />
    internal int Length => ((PCWSTR)this).Length;

    /// <inheritdoc cref="PCWSTR.AsSpan" />
    internal Span<char> AsSpan() => Value is not null ? new(Value, Length) : default;

    private string DebuggerDisplay => ToString();
}
