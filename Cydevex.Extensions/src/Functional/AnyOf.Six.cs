using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Functional;

/// <summary>
/// <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> is a discriminated union of 6 types implemented in plain C# due to the lack of language support for discriminated unions.
/// </summary>
/// <typeparam name="T1">Type of member 1</typeparam>
/// <typeparam name="T2">Type of member 2</typeparam>
/// <typeparam name="T3">Type of member 3</typeparam>
/// <typeparam name="T4">Type of member 4</typeparam>
/// <typeparam name="T5">Type of member 5</typeparam>
/// <typeparam name="T6">Type of member 6</typeparam>
public sealed record AnyOf<T1, T2, T3, T4, T5, T6> : IEquatable<AnyOf<T1, T2, T3, T4, T5, T6>>
{
    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T1? _value1;

    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T2? _value2;

    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T3? _value3;

    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T4? _value4;

    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T5? _value5;

    /// <summary>
    /// Backing field for the value
    /// </summary>
    readonly T6? _value6;

    /// <summary>
    /// Private member to track the structs mode
    /// </summary>
    readonly Mode _mode;

    /// <summary>
    /// Implicitly converts a value of T1 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T1 value) => new(value);

    /// <summary>
    /// Implicitly converts a value of T2 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T2 value) => new(value);

    /// <summary>
    /// Implicitly converts a value of T3 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T3 value) => new(value);

    /// <summary>
    /// Implicitly converts a value of T4 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T4 value) => new(value);

    /// <summary>
    /// Implicitly converts a value of T5 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T5 value) => new(value);

    /// <summary>
    /// Implicitly converts a value of T6 to <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/>
    /// </summary>
    /// <param name="value">Value.</param>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6>(T6 value) => new(value);

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T1 value)
    {
        // Only the field for this member is written; the other five keep their default values.
        // Record equality compares every field plus the tag, so two instances built from equal T1
        // values compare equal because the untouched fields are default in both.
        _value1 = value;
        // The tag is the only record of which member was chosen, and every reader checks it first,
        // because an unset field and a field holding the default value look the same.
        _mode = Mode.Value1;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T2 value)
    {
        // Leaves the other fields at default; the tag below decides which field the readers
        // consult.
        _value2 = value;
        _mode = Mode.Value2;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T3 value)
    {
        _value3 = value;
        _mode = Mode.Value3;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T4 value)
    {
        _value4 = value;
        _mode = Mode.Value4;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T5 value)
    {
        _value5 = value;
        _mode = Mode.Value5;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, T3, T4, T5, T6}"/> class.
    /// </summary>
    /// <param name="value">Value.</param>
    public AnyOf(T6 value)
    {
        _value6 = value;
        _mode = Mode.Value6;
    }

    #endregion

    /// <summary>
    /// Gets the <see cref="Mode"/> of the current value or <see cref="Mode.None"/> if no value is set.
    /// </summary>
    public Mode Tag => _mode;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value1"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && _value1 is not null;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value2"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && _value2 is not null;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value3"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode == Mode.Value3 && _value3 is not null;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value4"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => _mode == Mode.Value4 && _value4 is not null;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value5"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value5))]
    public bool HasValue5 => _mode == Mode.Value5 && _value5 is not null;

    /// <summary>
    /// Gets a Boolean indicating if the <see cref="Value6"/> type match the current instance.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value6))]
    public bool HasValue6 => _mode == Mode.Value6 && _value6 is not null;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T1? Value1 => HasValue1 ? _value1 : default;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T2? Value2 => HasValue2 ? _value2 : default;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T3? Value3 => HasValue3 ? _value3 : default;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T4? Value4 => HasValue4 ? _value4 : default;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T5? Value5 => HasValue5 ? _value5 : default;

    /// <summary>
    /// Returns a typed value if the backing field matches the requested type, otherwise is null.
    /// </summary>
    public T6? Value6 => HasValue6 ? _value6 : default;

    /// <summary>
    /// Returns true if <see cref="HasValue1"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        // The tag alone is not enough: a member set to null reports false here, matching
        // HasValue1, so a true result always comes with a non-null value as promised by
        // NotNullWhen.
        if (_mode != Mode.Value1 || _value1 is null)
        {
            // The out parameter must be assigned on every path; default gives null for reference
            // types and the zero value for value types.
            value = default;
            return false;
        }

        // Returned as stored, so for a reference type the caller receives the same instance the
        // union holds.
        value = _value1;
        return true;
    }

    /// <summary>
    /// Returns true if <see cref="HasValue2"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        // Same rule as TryGetValue1: a Value2 tag with a null stored value reports false.
        if (_mode != Mode.Value2 || _value2 is null)
        {
            value = default;
            return false;
        }

        value = _value2;
        return true;
    }

    /// <summary>
    /// Returns true if <see cref="HasValue3"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        // Same rule as TryGetValue1: the tag must be Value3 and the stored value non-null.
        if (_mode != Mode.Value3 || _value3 is null)
        {
            value = default;
            return false;
        }

        value = _value3;
        return true;
    }

    /// <summary>
    /// Returns true if <see cref="HasValue4"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue4([NotNullWhen(true)] out T4? value)
    {
        // Same rule as TryGetValue1: the tag must be Value4 and the stored value non-null.
        if (_mode != Mode.Value4 || _value4 is null)
        {
            value = default;
            return false;
        }

        value = _value4;
        return true;
    }

    /// <summary>
    /// Returns true if <see cref="HasValue5"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue5([NotNullWhen(true)] out T5? value)
    {
        // Same rule as TryGetValue1: the tag must be Value5 and the stored value non-null.
        if (_mode != Mode.Value5 || _value5 is null)
        {
            value = default;
            return false;
        }

        value = _value5;
        return true;
    }

    /// <summary>
    /// Returns true if <see cref="HasValue6"/> is true, otherwise false.
    /// </summary>
    public bool TryGetValue6([NotNullWhen(true)] out T6? value)
    {
        // Same rule as TryGetValue1: the tag must be Value6 and the stored value non-null.
        if (_mode != Mode.Value6 || _value6 is null)
        {
            value = default;
            return false;
        }

        value = _value6;
        return true;
    }

    /// <summary>
    /// Executes an action matching the current state.
    /// </summary>
    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3,
                       Action<T4> arg4, Action<T5> arg5, Action<T6> arg6)
    {
        // The null test mirrors HasValue1, so a Value1 tag holding null falls through to the final
        // else and throws instead of passing null to the handler.
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            // The null-forgiving operator only silences the nullable warning; the check above
            // already guarantees a non-null value.
            arg1(_value1!);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            arg2(_value2!);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            arg3(_value3!);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            arg4(_value4!);
        }
        else if (_mode == Mode.Value5 && _value5 is not null)
        {
            arg5(_value5!);
        }
        else if (_mode == Mode.Value6 && _value6 is not null)
        {
            arg6(_value6!);
        }
        else
        {
            // Reached when the tag names a member whose stored value is null, for example an
            // instance built from a null reference, and also for any tag outside Value1 to Value6.
            // No handler runs in that case, so callers must not assume Switch always invokes
            // exactly one delegate.
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Executes a function matching the current state and returns its result.
    /// </summary>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4, Func<T5, T> arg5, Func<T6, T> arg6)
    {
        // The branches test one tag each, and the tag holds a single value, so at most one branch
        // can match and their order does not change the result.
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            // The handler's return value is passed straight back; a handler that throws propagates
            // its own exception unchanged.
            return arg1(_value1!);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            return arg2(_value2!);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            return arg3(_value3!);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            return arg4(_value4!);
        }
        else if (_mode == Mode.Value5 && _value5 is not null)
        {
            return arg5(_value5!);
        }
        else if (_mode == Mode.Value6 && _value6 is not null)
        {
            return arg6(_value6!);
        }
        else
        {
            // Reached when the selected member is null or no member tag matches, so no function
            // runs and no result is produced.
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Executes an async action matching the current state and returns its result.
    /// </summary>
    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3,
     Func<T4, Task> arg4, Func<T5, Task> arg5, Func<T6, Task> arg6)
    {
        // Only the selected delegate is invoked and awaited; the other five are never called, but
        // they are still required arguments.
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            await arg1(_value1!);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            await arg2(_value2!);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            await arg3(_value3!);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            await arg4(_value4!);
        }
        else if (_mode == Mode.Value5 && _value5 is not null)
        {
            await arg5(_value5!);
        }
        else if (_mode == Mode.Value6 && _value6 is not null)
        {
            await arg6(_value6!);
        }
        else
        {
            // Because this method is async, the exception does not escape the call itself; it is
            // stored in the returned Task and surfaces only when that Task is awaited or observed.
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Executes an async function matching the current state and returns its result.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3,
     Func<T4, Task<T>> arg4, Func<T5, Task<T>> arg5, Func<T6, Task<T>> arg6)
    {
        // The awaited result of the matching handler becomes the result of the returned Task.
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return await arg1(_value1!);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            return await arg2(_value2!);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            return await arg3(_value3!);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            return await arg4(_value4!);
        }
        else if (_mode == Mode.Value5 && _value5 is not null)
        {
            return await arg5(_value5!);
        }
        else if (_mode == Mode.Value6 && _value6 is not null)
        {
            return await arg6(_value6!);
        }
        else
        {
            // As with the non-generic overload, this exception faults the returned Task instead of
            // being thrown synchronously, so a caller that never awaits the result will not see
            // it.
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Identifies which of the member types the instance holds.
    /// </summary>
    public enum Mode : byte
    {
        /// <summary>
        /// No value is set.
        /// </summary>
        None = 0,

        /// <summary>
        /// A value of T1 is set.
        /// </summary>
        Value1 = 1,

        /// <summary>
        /// A value of T2 is set.
        /// </summary>
        Value2 = 2,

        /// <summary>
        /// A value of T3 is set.
        /// </summary>
        Value3 = 3,

        /// <summary>
        /// A value of T4 is set.
        /// </summary>
        Value4 = 4,

        /// <summary>
        /// A value of T5 is set.
        /// </summary>
        Value5 = 5,

        /// <summary>
        /// A value of T6 is set.
        /// </summary>
        Value6 = 6,
    }
}
