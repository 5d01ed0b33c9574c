using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Functional;

/// <summary>
///<see langword="record" /> AnyOf&lt;T1, T2, ..., TN&gt; is a union type that contains one of the values of types
/// T1, T2, ..., TN. It is a form of discriminated union type.
/// </summary>
public sealed record AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>
{
    readonly T1 _value1;
    readonly T2 _value2;
    readonly T3 _value3;
    readonly T4 _value4;
    readonly T5 _value5;
    readonly T6 _value6;
    readonly T7 _value7;
    readonly T8 _value8;

    /// <summary>
    /// The one field that matters is the field named by this tag. The other seven keep their
    /// default values. Because every constructor sets exactly one field and the fields are
    /// readonly, the tag and the filled field cannot drift apart after construction.
    /// </summary>
    readonly Mode _mode;

    /// <summary>
    /// Identifies which value the instance holds.
    /// </summary>
    public enum Mode : byte
    {
        /// <summary>
        /// No constructor here assigns None. Every accessor, TryGet method and Switch treats it as
        /// holding nothing, and Switch throws for it.
        /// </summary>
        None = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6,
        Value7 = 7,
        Value8 = 8,
    }

    /// <summary>
    /// Indicates which value is valid within the <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public Mode Tag => _mode;

    /// <summary>
    /// Converts a value of type <typeparamref name="T1" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T1 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T2" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T2 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T3" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T3 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T4" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T4 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T5" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T5 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T6" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T6 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T7" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T7 value) => new(value);

    /// <summary>
    /// Converts a value of type <typeparamref name="T8" /> to an <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8>(T8 value) => new(value);

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T1" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T1" />.</param>
    public AnyOf(T1 value)
    {
        // The matching tag is written together with this field. Every check below tests both the
        // tag and the field, so setting only one of them would make the instance look empty.
        _value1 = value;
        _mode = Mode.Value1;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T2" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T2" />.</param>
    public AnyOf(T2 value)
    {
        _value2 = value;
        _mode = Mode.Value2;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T3" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T3" />.</param>
    public AnyOf(T3 value)
    {
        _value3 = value;
        _mode = Mode.Value3;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T4" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T4" />.</param>
    public AnyOf(T4 value)
    {
        _value4 = value;
        _mode = Mode.Value4;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T5" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T5" />.</param>
    public AnyOf(T5 value)
    {
        _value5 = value;
        _mode = Mode.Value5;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T6" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T6" />.</param>
    public AnyOf(T6 value)
    {
        _value6 = value;
        _mode = Mode.Value6;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T7" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T7" />.</param>
    public AnyOf(T7 value)
    {
        _value7 = value;
        _mode = Mode.Value7;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnyOf{T1, T2, ..., TN}" /> class with the value of type <typeparamref name="T8" />.
    /// </summary>
    /// <param name="value">The value of type <typeparamref name="T8" />.</param>
    public AnyOf(T8 value)
    {
        _value8 = value;
        _mode = Mode.Value8;
    }

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T1" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode is Mode.Value1 && _value1 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T2" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode is Mode.Value2 && _value2 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T3" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode is Mode.Value3 && _value3 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T4" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => _mode is Mode.Value4 && _value4 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T5" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value5))]
    public bool HasValue5 => _mode is Mode.Value5 && _value5 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T6" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value6))]
    public bool HasValue6 => _mode is Mode.Value6 && _value6 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T7" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value7))]
    public bool HasValue7 => _mode is Mode.Value7 && _value7 is not null;

    /// <summary>
    /// Gets a value indicating whether this instance contains a value of type <typeparamref name="T8" />.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value8))]
    public bool HasValue8 => _mode is Mode.Value8 && _value8 is not null;

    /// <summary>
    /// Gets the value of type <typeparamref name="T1" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T1? Value1 => HasValue1 ? _value1 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T2" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T2? Value2 => HasValue2 ? _value2 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T3" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T3? Value3 => HasValue3 ? _value3 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T4" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T4? Value4 => HasValue4 ? _value4 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T5" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T5? Value5 => HasValue5 ? _value5 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T6" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T6? Value6 => HasValue6 ? _value6 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T7" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T7? Value7 => HasValue7 ? _value7 : default;

    /// <summary>
    /// Gets the value of type <typeparamref name="T8" />. If the instance does not contain a value of this type, returns <see langword="null"/>.
    /// </summary>
    public T8? Value8 => HasValue8 ? _value8 : default;

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T1" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T1" />,
    /// if <typeparamref name="T1" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T1" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        // A held value that is null counts as absent here. An instance built from a null T1 still
        // reports Value1 through Tag, but this method returns false and the out value is default.
        if (_mode is Mode.Value1 && _value1 is not null)
        {
            value = _value1;
            return true;
        }

        // The out parameter must be assigned on every path. It gets default, which is null for
        // reference and nullable types and the zero value for other value types.
        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T2" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T2" />,
    /// if <typeparamref name="T2" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T2" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (_mode is Mode.Value2 && _value2 is not null)
        {
            value = _value2;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T3" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T3" />,
    /// if <typeparamref name="T3" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T3" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        if (_mode is Mode.Value3 && _value3 is not null)
        {
            value = _value3;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T4" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T4" />,
    /// if <typeparamref name="T4" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T4" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue4([NotNullWhen(true)] out T4? value)
    {
        if (_mode is Mode.Value4 && _value4 is not null)
        {
            value = _value4;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T5" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T5" />,
    /// if <typeparamref name="T5" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T5" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue5([NotNullWhen(true)] out T5? value)
    {
        if (_mode is Mode.Value5 && _value5 is not null)
        {
            value = _value5;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T6" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T6" />,
    /// if <typeparamref name="T6" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T6" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue6([NotNullWhen(true)] out T6? value)
    {
        if (_mode is Mode.Value6 && _value6 is not null)
        {
            value = _value6;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T7" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T7" />,
    /// if <typeparamref name="T7" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T7" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue7([NotNullWhen(true)] out T7? value)
    {
        if (_mode is Mode.Value7 && _value7 is not null)
        {
            value = _value7;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Attempts to retrieve the value of type <typeparamref name="T8" />.
    /// </summary>
    /// <param name="value">When this method returns, contains the value of type <typeparamref name="T8" />,
    /// if <typeparamref name="T8" /> is held by this instance; otherwise, <see langword="null" />. This parameter is treated as uninitialized.</param>
    /// <returns><see langword="true" /> if this instance holds a value of type <typeparamref name="T8" />; <see langword="false" />, otherwise.</returns>
    public bool TryGetValue8([NotNullWhen(true)] out T8? value)
    {
        if (_mode is Mode.Value8 && _value8 is not null)
        {
            value = _value8;
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// Executes the delegate that accepts the type of the value held by the <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// If no value is held, raises an <see cref="InvalidOperationException" /> error.
    /// </summary>
    /// <param name="arg1">The delegate that is executed when the instance has value of type <typeparamref name="T1" />.</param>
    /// <param name="arg2">The delegate that is executed when the instance has value of type <typeparamref name="T2" />.</param>
    /// <param name="arg3">The delegate that is executed when the instance has value of type <typeparamref name="T3" />.</param>
    /// <param name="arg4">The delegate that is executed when the instance has value of type <typeparamref name="T4" />.</param>
    /// <param name="arg5">The delegate that is executed when the instance has value of type <typeparamref name="T5" />.</param>
    /// <param name="arg6">The delegate that is executed when the instance has value of type <typeparamref name="T6" />.</param>
    /// <param name="arg7">The delegate that is executed when the instance has value of type <typeparamref name="T7" />.</param>
    /// <param name="arg8">The delegate that is executed when the instance has value of type <typeparamref name="T8" />.</param>
    /// <exception cref="InvalidOperationException">
    /// <see cref="AnyOf{T1, T2, ..., TN}" /> instance has not been properly initialized.
    /// </exception>
    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3, Action<T4> arg4, Action<T5> arg5, Action<T6> arg6, Action<T7> arg7, Action<T8> arg8)
    {
        // At most one branch can match, because the tag holds a single mode. The order of the
        // tests does not change which handler runs. Only the handler for the held mode is invoked,
        // so the other delegates are never called.
        if (_mode is Mode.Value1 && _value1 is not null)
        {
            arg1(_value1);
        }
        else if (_mode is Mode.Value2 && _value2 is not null)
        {
            arg2(_value2);
        }
        else if (_mode is Mode.Value3 && _value3 is not null)
        {
            arg3(_value3);
        }
        else if (_mode is Mode.Value4 && _value4 is not null)
        {
            arg4(_value4);
        }
        else if (_mode is Mode.Value5 && _value5 is not null)
        {
            arg5(_value5);
        }
        else if (_mode is Mode.Value6 && _value6 is not null)
        {
            arg6(_value6);
        }
        else if (_mode is Mode.Value7 && _value7 is not null)
        {
            arg7(_value7);
        }
        else if (_mode is Mode.Value8 && _value8 is not null)
        {
            arg8(_value8);
        }
        else
        {
            // This is reached both for Mode.None and for a valid tag whose stored value is null.
            // The message shows the tag, so a null payload still reads as, for example, "Mode ==
            // Value3".
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Executes the delegate that accepts the type of the value held by the <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// If no value is held, raises an <see cref="InvalidOperationException" /> error.
    /// </summary>
    /// <param name="arg1">The delegate that is executed when the instance has value of type <typeparamref name="T1" />.</param>
    /// <param name="arg2">The delegate that is executed when the instance has value of type <typeparamref name="T2" />.</param>
    /// <param name="arg3">The delegate that is executed when the instance has value of type <typeparamref name="T3" />.</param>
    /// <param name="arg4">The delegate that is executed when the instance has value of type <typeparamref name="T4" />.</param>
    /// <param name="arg5">The delegate that is executed when the instance has value of type <typeparamref name="T5" />.</param>
    /// <param name="arg6">The delegate that is executed when the instance has value of type <typeparamref name="T6" />.</param>
    /// <param name="arg7">The delegate that is executed when the instance has value of type <typeparamref name="T7" />.</param>
    /// <param name="arg8">The delegate that is executed when the instance has value of type <typeparamref name="T8" />.</param>
    /// <typeparam name="T">The output type of the delegates.</typeparam>
    /// <returns>An instance of type <typeparamref name="T" />.</returns>
    /// <exception cref="InvalidOperationException"><see cref="AnyOf{T1, T2, ..., TN}" /> instance has not been properly initialized.</exception>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4, Func<T5, T> arg5, Func<T6, T> arg6, Func<T7, T> arg7, Func<T8, T> arg8)
    {
        // Each guard repeats the null test from the HasValue properties. Because of this, a null
        // payload falls through to the discard arm and throws instead of calling a handler with
        // null.
        return _mode switch
        {
            Mode.Value1 when _value1 is not null => arg1(_value1),
            Mode.Value2 when _value2 is not null => arg2(_value2),
            Mode.Value3 when _value3 is not null => arg3(_value3),
            Mode.Value4 when _value4 is not null => arg4(_value4),
            Mode.Value5 when _value5 is not null => arg5(_value5),
            Mode.Value6 when _value6 is not null => arg6(_value6),
            Mode.Value7 when _value7 is not null => arg7(_value7),
            Mode.Value8 when _value8 is not null => arg8(_value8),
            _ => throw new InvalidOperationException($"Mode == {_mode}"),
        };
    }

    /// <summary>
    /// Executes the delegate that accepts the type of the value held by the <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// If no value is held, raises an <see cref="InvalidOperationException" /> error.
    /// </summary>
    /// <param name="arg1">The delegate that is executed when the instance has value of type <typeparamref name="T1" />.</param>
    /// <param name="arg2">The delegate that is executed when the instance has value of type <typeparamref name="T2" />.</param>
    /// <param name="arg3">The delegate that is executed when the instance has value of type <typeparamref name="T3" />.</param>
    /// <param name="arg4">The delegate that is executed when the instance has value of type <typeparamref name="T4" />.</param>
    /// <param name="arg5">The delegate that is executed when the instance has value of type <typeparamref name="T5" />.</param>
    /// <param name="arg6">The delegate that is executed when the instance has value of type <typeparamref name="T6" />.</param>
    /// <param name="arg7">The delegate that is executed when the instance has value of type <typeparamref name="T7" />.</param>
    /// <param name="arg8">The delegate that is executed when the instance has value of type <typeparamref name="T8" />.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    /// <exception cref="InvalidOperationException"><see cref="AnyOf{T1, T2, ..., TN}" /> instance has not been properly initialized.</exception>
    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3, Func<T4, Task> arg4, Func<T5, Task> arg5, Func<T6, Task> arg6, Func<T7, Task> arg7, Func<T8, Task> arg8)
    {
        // Because the method is async, the exception for an empty or null-holding instance is not
        // thrown to the caller directly. It is stored in the returned Task and surfaces when that
        // task is awaited.
        if (_mode is Mode.Value1 && _value1 is not null)
        {
            // Only the selected delegate is awaited, so a Task from a handler that was not chosen
            // is never created. A handler that returns a null Task fails at this await with a
            // NullReferenceException.
            await arg1(_value1);
        }
        else if (_mode is Mode.Value2 && _value2 is not null)
        {
            await arg2(_value2);
        }
        else if (_mode is Mode.Value3 && _value3 is not null)
        {
            await arg3(_value3);
        }
        else if (_mode is Mode.Value4 && _value4 is not null)
        {
            await arg4(_value4);
        }
        else if (_mode is Mode.Value5 && _value5 is not null)
        {
            await arg5(_value5);
        }
        else if (_mode is Mode.Value6 && _value6 is not null)
        {
            await arg6(_value6);
        }
        else if (_mode is Mode.Value7 && _value7 is not null)
        {
            await arg7(_value7);
        }
        else if (_mode is Mode.Value8 && _value8 is not null)
        {
            await arg8(_value8);
        }
        else
        {
            // This is raised inside the async state machine and appears as a faulted Task rather
            // than an immediate exception.
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Executes the delegate that accepts the type of the value held by the <see cref="AnyOf{T1, T2, ..., TN}" /> instance.
    /// If no value is held, raises an <see cref="InvalidOperationException" /> error.
    /// </summary>
    /// <param name="arg1">The delegate that is executed when the instance has value of type <typeparamref name="T1" />.</param>
    /// <param name="arg2">The delegate that is executed when the instance has value of type <typeparamref name="T2" />.</param>
    /// <param name="arg3">The delegate that is executed when the instance has value of type <typeparamref name="T3" />.</param>
    /// <param name="arg4">The delegate that is executed when the instance has value of type <typeparamref name="T4" />.</param>
    /// <param name="arg5">The delegate that is executed when the instance has value of type <typeparamref name="T5" />.</param>
    /// <param name="arg6">The delegate that is executed when the instance has value of type <typeparamref name="T6" />.</param>
    /// <param name="arg7">The delegate that is executed when the instance has value of type <typeparamref name="T7" />.</param>
    /// <param name="arg8">The delegate that is executed when the instance has value of type <typeparamref name="T8" />.</param>
    /// <typeparam name="T">The output type of the delegates.</typeparam>
    /// <returns>A task representing the asynchronous operation, where the Result property contains an instance of type <typeparamref name="T" />. </returns>
    /// <exception cref="InvalidOperationException"><see cref="AnyOf{T1, T2, ..., TN}" /> instance has not been properly initialized.</exception>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3, Func<T4, Task<T>> arg4, Func<T5, Task<T>> arg5, Func<T6, Task<T>> arg6, Func<T7, Task<T>> arg7, Func<T8, Task<T>> arg8)
    {
        // Each arm awaits its own handler. The await must stay inside the arm, because the arms
        // produce Task<T> values, and returning them without await would change the result type.
        return _mode switch
        {
            Mode.Value1 when _value1 is not null => await arg1(_value1),
            Mode.Value2 when _value2 is not null => await arg2(_value2),
            Mode.Value3 when _value3 is not null => await arg3(_value3),
            Mode.Value4 when _value4 is not null => await arg4(_value4),
            Mode.Value5 when _value5 is not null => await arg5(_value5),
            Mode.Value6 when _value6 is not null => await arg6(_value6),
            Mode.Value7 when _value7 is not null => await arg7(_value7),
            Mode.Value8 when _value8 is not null => await arg8(_value8),
            _ => throw new InvalidOperationException($"Mode == {_mode}"),
        };
    }

}
