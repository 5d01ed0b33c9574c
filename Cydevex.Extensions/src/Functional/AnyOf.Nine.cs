/*
 * Holds exactly one value drawn from one of nine type parameters, with a byte tag recording which
 * slot is filled. Values enter through the nine constructors or the matching implicit conversions,
 * and each one writes a single slot plus the tag while the other eight slots stay at their
 * defaults. Every reader (the HasValue flags, the Value properties, TryGetValue, Switch and
 * SwitchAsync) tests both the tag and that the slot is non-null. A case stored as null therefore
 * reads as absent everywhere. The Switch family runs the one matching handler and throws
 * InvalidOperationException when nothing matches.
 */
namespace Cydevex.Extensions.Functional;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// Being a record, equality is generated over all instance fields, tag included. Two instances are
/// equal only when they carry the same tag and equal values in every slot, and unused slots compare
/// as their defaults.
/// </summary>
public sealed record AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9> {
#pragma warning disable CA2225
    /// <summary>
    /// One storage slot per case. Only the slot named by _mode is meaningful; the others keep
    /// default(T) and are never read through the public surface.
    /// </summary>
    readonly T1 _value1;
    readonly T2 _value2;
    readonly T3 _value3;
    readonly T4 _value4;
    readonly T5 _value5;
    readonly T6 _value6;
    readonly T7 _value7;
    readonly T8 _value8;
    readonly T9 _value9;
#pragma warning restore CA2225

    /// <summary>
    /// Discriminator set once in a constructor and never changed afterwards. It is the only thing
    /// that tells the slots apart when two type parameters share a type or a filled slot holds its
    /// default value.
    /// </summary>
    readonly Mode _mode;

    /// <summary>
    /// Each member's number matches the slot it selects, so Value3 = 3 means _value3 holds the
    /// case. None is 0, the default for the enum, and no constructor here assigns it.
    /// </summary>
    public enum Mode : byte {
        None = default,

        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6,
        Value7 = 7,
        Value8 = 8,
        Value9 = 9,
    }

    /// <summary>
    /// Lets a plain T1..T9 value be passed or returned wherever this union is expected, without
    /// naming it. Each conversion just forwards to the constructor for the same type, so the tag is
    /// set exactly as if that constructor had been called.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T2 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T3 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T4 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T5 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T6 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T7 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T8 value)
        => new(value);

    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T9 value)
        => new(value);

    /// <summary>
    /// Stores the argument in slot 1 and tags it Value1. A null argument is accepted and still tags
    /// Value1, but every reader then treats the case as absent.
    /// </summary>
    public AnyOf(T1 value) {
        _value1 = value;
        _mode = Mode.Value1;
    }

    public AnyOf(T2 value) {
        _value2 = value;
        _mode = Mode.Value2;
    }

    public AnyOf(T3 value) {
        _value3 = value;
        _mode = Mode.Value3;
    }

    public AnyOf(T4 value) {
        _value4 = value;
        _mode = Mode.Value4;
    }

    public AnyOf(T5 value) {
        _value5 = value;
        _mode = Mode.Value5;
    }

    public AnyOf(T6 value) {
        _value6 = value;
        _mode = Mode.Value6;
    }

    public AnyOf(T7 value) {
        _value7 = value;
        _mode = Mode.Value7;
    }

    public AnyOf(T8 value) {
        _value8 = value;
        _mode = Mode.Value8;
    }

    public AnyOf(T9 value) {
        _value9 = value;
        _mode = Mode.Value9;
    }

    /// <summary>
    /// Reports the raw tag even when the stored value is null, unlike the HasValue flags. Callers
    /// can use it to tell "tagged Value1 with null" apart from "holds another case".
    /// </summary>
    public Mode Tag => _mode;

    /// <summary>
    /// True only when the tag selects slot 1 and that slot is non-null. The attribute lets nullable
    /// analysis treat Value1 as non-null inside an if (HasValue1) block. For example, a union built
    /// from a null T1 has Tag == Value1 but HasValue1 == false.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && _value1 is not null;

    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && _value2 is not null;

    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode == Mode.Value3 && _value3 is not null;

    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => _mode == Mode.Value4 && _value4 is not null;

    [MemberNotNullWhen(true, nameof(Value5))]
    public bool HasValue5 => _mode == Mode.Value5 && _value5 is not null;

    [MemberNotNullWhen(true, nameof(Value6))]
    public bool HasValue6 => _mode == Mode.Value6 && _value6 is not null;

    [MemberNotNullWhen(true, nameof(Value7))]
    public bool HasValue7 => _mode == Mode.Value7 && _value7 is not null;

    [MemberNotNullWhen(true, nameof(Value8))]
    public bool HasValue8 => _mode == Mode.Value8 && _value8 is not null;

    [MemberNotNullWhen(true, nameof(Value9))]
    public bool HasValue9 => _mode == Mode.Value9 && _value9 is not null;

    /// <summary>
    /// Each property returns the slot only when its HasValue check passes and default otherwise.
    /// Reading Value2 on a union holding case 5 yields default(T2) rather than throwing, which for
    /// a value type such as int is 0 and cannot be told apart from a stored 0 without checking
    /// HasValue2.
    /// </summary>
    public T1? Value1 => HasValue1 ? _value1 : default;
    public T2? Value2 => HasValue2 ? _value2 : default;
    public T3? Value3 => HasValue3 ? _value3 : default;
    public T4? Value4 => HasValue4 ? _value4 : default;
    public T5? Value5 => HasValue5 ? _value5 : default;
    public T6? Value6 => HasValue6 ? _value6 : default;
    public T7? Value7 => HasValue7 ? _value7 : default;
    public T8? Value8 => HasValue8 ? _value8 : default;
    public T9? Value9 => HasValue9 ? _value9 : default;

    /// <summary>
    /// Uses the same tag-and-non-null test as HasValue1 but hands the value out in one call. The
    /// out parameter is always assigned (default on failure), as the language requires, and
    /// NotNullWhen(true) tells the compiler it is non-null after a true result.
    /// </summary>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value) {
        if (_mode == Mode.Value1 && _value1 is not null) {
            value = _value1;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue2([NotNullWhen(true)] out T2? value) {
        if (_mode == Mode.Value2 && _value2 is not null) {
            value = _value2;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue3([NotNullWhen(true)] out T3? value) {
        if (_mode == Mode.Value3 && _value3 is not null) {
            value = _value3;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue4([NotNullWhen(true)] out T4? value) {
        if (_mode == Mode.Value4 && _value4 is not null) {
            value = _value4;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue5([NotNullWhen(true)] out T5? value) {
        if (_mode == Mode.Value5 && _value5 is not null) {
            value = _value5;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue6([NotNullWhen(true)] out T6? value) {
        if (_mode == Mode.Value6 && _value6 is not null) {
            value = _value6;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue7([NotNullWhen(true)] out T7? value) {
        if (_mode == Mode.Value7 && _value7 is not null) {
            value = _value7;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue8([NotNullWhen(true)] out T8? value) {
        if (_mode == Mode.Value8 && _value8 is not null) {
            value = _value8;
            return true;
        }

        value = default;
        return false;
    }

    public bool TryGetValue9([NotNullWhen(true)] out T9? value) {
        if (_mode == Mode.Value9 && _value9 is not null) {
            value = _value9;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Exactly one branch can match because the tag holds a single value. The handler for that case
    /// is invoked and the method returns at once, so the remaining delegates are never called or
    /// checked.
    /// </summary>
    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3, Action<T4> arg4, Action<T5> arg5, Action<T6> arg6, Action<T7> arg7, Action<T8> arg8, Action<T9> arg9) {
        if (_mode == Mode.Value1 && _value1 is not null) {
            arg1(_value1);
            return;
        }

        if (_mode == Mode.Value2 && _value2 is not null) {
            arg2(_value2);
            return;
        }

        if (_mode == Mode.Value3 && _value3 is not null) {
            arg3(_value3);
            return;
        }

        if (_mode == Mode.Value4 && _value4 is not null) {
            arg4(_value4);
            return;
        }

        if (_mode == Mode.Value5 && _value5 is not null) {
            arg5(_value5);
            return;
        }

        if (_mode == Mode.Value6 && _value6 is not null) {
            arg6(_value6);
            return;
        }

        if (_mode == Mode.Value7 && _value7 is not null) {
            arg7(_value7);
            return;
        }

        if (_mode == Mode.Value8 && _value8 is not null) {
            arg8(_value8);
            return;
        }

        if (_mode == Mode.Value9 && _value9 is not null) {
            arg9(_value9);
            return;
        }

        // Reached when the tag's slot holds null, or when the tag matches no case. The message
        // carries the tag name, e.g. "Mode == Value4" for a union built from a null T4.
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// Same dispatch as the void Switch, but returns whatever the chosen function produces. All
    /// nine functions must agree on the result type T, which makes this the expression form for
    /// mapping every case to one type.
    /// </summary>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4, Func<T5, T> arg5, Func<T6, T> arg6, Func<T7, T> arg7, Func<T8, T> arg8, Func<T9, T> arg9) {
        if (_mode == Mode.Value1 && _value1 is not null) {
            return arg1(_value1);
        }

        if (_mode == Mode.Value2 && _value2 is not null) {
            return arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null) {
            return arg3(_value3);
        }

        if (_mode == Mode.Value4 && _value4 is not null) {
            return arg4(_value4);
        }

        if (_mode == Mode.Value5 && _value5 is not null) {
            return arg5(_value5);
        }

        if (_mode == Mode.Value6 && _value6 is not null) {
            return arg6(_value6);
        }

        if (_mode == Mode.Value7 && _value7 is not null) {
            return arg7(_value7);
        }

        if (_mode == Mode.Value8 && _value8 is not null) {
            return arg8(_value8);
        }

        if (_mode == Mode.Value9 && _value9 is not null) {
            return arg9(_value9);
        }

        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// Awaits the one matching handler, so the returned task completes only after that handler's
    /// task does. Because the method is async, the final InvalidOperationException surfaces as a
    /// faulted task rather than a synchronous throw at the call site.
    /// </summary>
    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3, Func<T4, Task> arg4, Func<T5, Task> arg5, Func<T6, Task> arg6, Func<T7, Task> arg7, Func<T8, Task> arg8, Func<T9, Task> arg9) {
        if (_mode == Mode.Value1 && _value1 is not null) {
            await arg1(_value1);
            return;
        }

        if (_mode == Mode.Value2 && _value2 is not null) {
            await arg2(_value2);
            return;
        }

        if (_mode == Mode.Value3 && _value3 is not null) {
            await arg3(_value3);
            return;
        }

        if (_mode == Mode.Value4 && _value4 is not null) {
            await arg4(_value4);
            return;
        }

        if (_mode == Mode.Value5 && _value5 is not null) {
            await arg5(_value5);
            return;
        }

        if (_mode == Mode.Value6 && _value6 is not null) {
            await arg6(_value6);
            return;
        }

        if (_mode == Mode.Value7 && _value7 is not null) {
            await arg7(_value7);
            return;
        }

        if (_mode == Mode.Value8 && _value8 is not null) {
            await arg8(_value8);
            return;
        }

        if (_mode == Mode.Value9 && _value9 is not null) {
            await arg9(_value9);
            return;
        }

        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// Awaits the matching handler's task and returns its result. When no case matches, the
    /// returned task faults with InvalidOperationException, just as in the non-generic overload.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3, Func<T4, Task<T>> arg4, Func<T5, Task<T>> arg5, Func<T6, Task<T>> arg6, Func<T7, Task<T>> arg7, Func<T8, Task<T>> arg8, Func<T9, Task<T>> arg9) {
        if (_mode == Mode.Value1 && _value1 is not null) {
            return await arg1(_value1);
        }

        if (_mode == Mode.Value2 && _value2 is not null) {
            return await arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null) {
            return await arg3(_value3);
        }

        if (_mode == Mode.Value4 && _value4 is not null) {
            return await arg4(_value4);
        }

        if (_mode == Mode.Value5 && _value5 is not null) {
            return await arg5(_value5);
        }

        if (_mode == Mode.Value6 && _value6 is not null) {
            return await arg6(_value6);
        }

        if (_mode == Mode.Value7 && _value7 is not null) {
            return await arg7(_value7);
        }

        if (_mode == Mode.Value8 && _value8 is not null) {
            return await arg8(_value8);
        }

        if (_mode == Mode.Value9 && _value9 is not null) {
            return await arg9(_value9);
        }

        throw new InvalidOperationException($"Mode == {_mode}");
    }
}
