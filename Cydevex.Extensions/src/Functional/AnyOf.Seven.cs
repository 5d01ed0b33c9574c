/*
 * Holds exactly one value out of seven possible types and remembers which one through a tag set by
 * the constructor that received it. Values come in through the constructors or the implicit
 * conversions. They come out through the HasValue checks, the Value properties, the TryGetValue
 * methods, or the Switch and SwitchAsync methods, which dispatch to one delegate per type. Every
 * reader treats a slot as present only when the tag matches and the stored value is not null, so a
 * null passed in is accepted on construction but later reads as absent. All fields are readonly,
 * so an instance does not change after construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Functional;

/// <summary>
/// As a record, equality compares all eight fields, so two instances are equal only when their tags
/// and stored values match. Unused slots hold their type's default in every instance, so they never
/// make two instances differ.
/// </summary>
public sealed record AnyOf<T1, T2, T3, T4, T5, T6, T7>
{
    /// <summary>
    /// Only the slot named by _mode is meaningful; the other six keep the default they had at
    /// construction.
    /// </summary>
    private readonly T1 _value1;
    private readonly T2 _value2;
    private readonly T3 _value3;
    private readonly T4 _value4;
    private readonly T5 _value5;
    private readonly T6 _value6;
    private readonly T7 _value7;
    /// <summary>
    /// Every constructor here sets this to one of Value1 through Value7; None is the enum's zero
    /// value and no constructor in this type assigns it.
    /// </summary>
    private readonly Mode _mode;

    /// <summary>
    /// Lets a plain T1 to T7 value be passed or returned where this type is expected, each
    /// conversion forwarding to the matching constructor. If two type arguments are the same type,
    /// a conversion or constructor call with that type becomes ambiguous for the compiler.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T1 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T2 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T3 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T4 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T5 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T6 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7>(T7 value) => new AnyOf<T1, T2, T3, T4, T5, T6, T7>(value);

    /// <summary>
    /// Each constructor stores its argument in one slot and sets the matching tag without a null
    /// check. A null string passed as T1 therefore yields Tag Value1 with HasValue1 false.
    /// </summary>
    public AnyOf(T1 value)
    {
        this._value1 = value;
        this._mode = Mode.Value1;
    }

    public AnyOf(T2 value)
    {
        this._value2 = value;
        this._mode = Mode.Value2;
    }

    public AnyOf(T3 value)
    {
        this._value3 = value;
        this._mode = Mode.Value3;
    }

    public AnyOf(T4 value)
    {
        this._value4 = value;
        this._mode = Mode.Value4;
    }

    public AnyOf(T5 value)
    {
        this._value5 = value;
        this._mode = Mode.Value5;
    }

    public AnyOf(T6 value)
    {
        this._value6 = value;
        this._mode = Mode.Value6;
    }

    public AnyOf(T7 value)
    {
        this._value7 = value;
        this._mode = Mode.Value7;
    }

    /// <summary>
    /// Shows which constructor built the instance, even when the stored value is null and every
    /// HasValue check is false.
    /// </summary>
    public Mode Tag => this._mode;

    /// <summary>
    /// The attribute tells nullable analysis that Value1 is not null after this returns true, so
    /// callers can read Value1 without a null warning. HasValue2 to HasValue7 work the same way.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => (this._mode == Mode.Value1) && this._value1 is not null;

    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => (this._mode == Mode.Value2) && this._value2 is not null;

    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => (this._mode == Mode.Value3) && this._value3 is not null;

    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => (this._mode == Mode.Value4) && this._value4 is not null;

    [MemberNotNullWhen(true, nameof(Value5))]
    public bool HasValue5 => (this._mode == Mode.Value5) && this._value5 is not null;

    [MemberNotNullWhen(true, nameof(Value6))]
    public bool HasValue6 => (this._mode == Mode.Value6) && this._value6 is not null;

    [MemberNotNullWhen(true, nameof(Value7))]
    public bool HasValue7 => (this._mode == Mode.Value7) && this._value7 is not null;

    /// <summary>
    /// Returns default for any other tag. For an unconstrained value type such as int, T1? is plain
    /// int, so a mismatched tag reads as 0 and cannot be told apart from a stored 0; check Tag or
    /// HasValue1 first.
    /// </summary>
    public T1? Value1 => HasValue1 ? this._value1 : default;

    public T2? Value2 => HasValue2 ? this._value2 : default;

    public T3? Value3 => HasValue3 ? this._value3 : default;

    public T4? Value4 => HasValue4 ? this._value4 : default;

    public T5? Value5 => HasValue5 ? this._value5 : default;

    public T6? Value6 => HasValue6 ? this._value6 : default;

    public T7? Value7 => HasValue7 ? this._value7 : default;

    /// <summary>
    /// Makes the same test as HasValue1 but hands out the value in the same step; on false the out
    /// value is default. TryGetValue2 to TryGetValue7 follow the same pattern.
    /// </summary>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        if (this._mode != Mode.Value1 || this._value1 is null)
        {
            value = default;
            return false;
        }

        value = this._value1;
        return true;
    }

    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (this._mode != Mode.Value2 || this._value2 is null)
        {
            value = default;
            return false;
        }

        value = this._value2;
        return true;
    }

    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        if (this._mode != Mode.Value3 || this._value3 is null)
        {
            value = default;
            return false;
        }

        value = this._value3;
        return true;
    }

    public bool TryGetValue4([NotNullWhen(true)] out T4? value)
    {
        if (this._mode != Mode.Value4 || this._value4 is null)
        {
            value = default;
            return false;
        }

        value = this._value4;
        return true;
    }

    public bool TryGetValue5([NotNullWhen(true)] out T5? value)
    {
        if (this._mode != Mode.Value5 || this._value5 is null)
        {
            value = default;
            return false;
        }

        value = this._value5;
        return true;
    }

    public bool TryGetValue6([NotNullWhen(true)] out T6? value)
    {
        if (this._mode != Mode.Value6 || this._value6 is null)
        {
            value = default;
            return false;
        }

        value = this._value6;
        return true;
    }

    public bool TryGetValue7([NotNullWhen(true)] out T7? value)
    {
        if (this._mode != Mode.Value7 || this._value7 is null)
        {
            value = default;
            return false;
        }

        value = this._value7;
        return true;
    }

    /// <summary>
    /// Invokes only the delegate whose type matches the tag, so the other six are never called.
    /// </summary>
    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3, Action<T4> arg4, Action<T5> arg5, Action<T6> arg6, Action<T7> arg7)
    {
        // At most one of these tests can pass, since _mode holds a single value, so the order of
        // the checks does not change which delegate runs.
        if (this._mode == Mode.Value1 && this._value1 is not null)
        {
            arg1(this._value1);
            return;
        }

        if (this._mode == Mode.Value2 && this._value2 is not null)
        {
            arg2(this._value2);
            return;
        }

        if (this._mode == Mode.Value3 && this._value3 is not null)
        {
            arg3(this._value3);
            return;
        }

        if (this._mode == Mode.Value4 && this._value4 is not null)
        {
            arg4(this._value4);
            return;
        }

        if (this._mode == Mode.Value5 && this._value5 is not null)
        {
            arg5(this._value5);
            return;
        }

        if (this._mode == Mode.Value6 && this._value6 is not null)
        {
            arg6(this._value6);
            return;
        }

        if (this._mode == Mode.Value7 && this._value7 is not null)
        {
            arg7(this._value7);
            return;
        }

        // Reached when the tagged slot holds null or the tag is None. The message names the tag,
        // e.g. "Mode == Value3" for an instance built from a null T3.
        throw new InvalidOperationException($"Mode == {this._mode}");
    }

    /// <summary>
    /// Uses the same dispatch as the void Switch and returns the chosen function's result; a null
    /// stored value throws instead of calling the function.
    /// </summary>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4, Func<T5, T> arg5, Func<T6, T> arg6, Func<T7, T> arg7)
    {
        if (this._mode == Mode.Value1 && this._value1 is not null) return arg1(this._value1);
        if (this._mode == Mode.Value2 && this._value2 is not null) return arg2(this._value2);
        if (this._mode == Mode.Value3 && this._value3 is not null) return arg3(this._value3);
        if (this._mode == Mode.Value4 && this._value4 is not null) return arg4(this._value4);
        if (this._mode == Mode.Value5 && this._value5 is not null) return arg5(this._value5);
        if (this._mode == Mode.Value6 && this._value6 is not null) return arg6(this._value6);
        if (this._mode == Mode.Value7 && this._value7 is not null) return arg7(this._value7);
        throw new InvalidOperationException($"Mode == {this._mode}");
    }

    /// <summary>
    /// Because the method is async, both the InvalidOperationException for a null slot and any
    /// exception from the chosen delegate are carried by the returned task. They surface when the
    /// task is awaited, not at the call.
    /// </summary>
    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3, Func<T4, Task> arg4, Func<T5, Task> arg5, Func<T6, Task> arg6, Func<T7, Task> arg7)
    {
        if (this._mode == Mode.Value1 && this._value1 is not null)
        {
            await arg1(this._value1);
            return;
        }
        if (this._mode == Mode.Value2 && this._value2 is not null)
        {
            await arg2(this._value2);
            return;
        }
        if (this._mode == Mode.Value3 && this._value3 is not null)
        {
            await arg3(this._value3);
            return;
        }
        if (this._mode == Mode.Value4 && this._value4 is not null)
        {
            await arg4(this._value4);
            return;
        }
        if (this._mode == Mode.Value5 && this._value5 is not null)
        {
            await arg5(this._value5);
            return;
        }
        if (this._mode == Mode.Value6 && this._value6 is not null)
        {
            await arg6(this._value6);
            return;
        }
        if (this._mode == Mode.Value7 && this._value7 is not null)
        {
            await arg7(this._value7);
            return;
        }
        // Like the synchronous version, this fires for a null stored value, but only through the
        // faulted task.
        throw new InvalidOperationException($"Mode == {this._mode}");
    }

    /// <summary>
    /// Awaits the chosen function's task and returns its result, with the same null and tag rules
    /// as Switch&lt;T&gt;.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3, Func<T4, Task<T>> arg4, Func<T5, Task<T>> arg5, Func<T6, Task<T>> arg6, Func<T7, Task<T>> arg7)
    {
        if (this._mode == Mode.Value1 && this._value1 is not null) return await arg1(this._value1);
        if (this._mode == Mode.Value2 && this._value2 is not null) return await arg2(this._value2);
        if (this._mode == Mode.Value3 && this._value3 is not null) return await arg3(this._value3);
        if (this._mode == Mode.Value4 && this._value4 is not null) return await arg4(this._value4);
        if (this._mode == Mode.Value5 && this._value5 is not null) return await arg5(this._value5);
        if (this._mode == Mode.Value6 && this._value6 is not null) return await arg6(this._value6);
        if (this._mode == Mode.Value7 && this._value7 is not null) return await arg7(this._value7);
        throw new InvalidOperationException($"Mode == {this._mode}");
    }

    /// <summary>
    /// Backed by a byte, with None = 0 being what default(Mode) yields; the numbers 1 to 7 line up
    /// with the slot and type-parameter numbers.
    /// </summary>
    public enum Mode : byte
    {
        None = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6,
        Value7 = 7,
    }
}
