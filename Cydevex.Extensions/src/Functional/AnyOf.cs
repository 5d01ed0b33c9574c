/*
 * Holds a value that is exactly one of two, three or four types, as sealed records that keep one
 * readonly field per type plus a Mode tag naming which field was set. A value enters through a
 * constructor or an implicit conversion from one of the type arguments, which sets the tag once.
 * Callers then read it through Tag, the HasValueN and ValueN properties or TryGetValueN, or pass
 * one delegate per type to Switch or SwitchAsync, which runs the delegate for the held value.
 * Every reader needs both the matching tag and a non-null stored value. So a null given to a
 * constructor is kept under its tag but reads as absent, and Switch then throws
 * InvalidOperationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Cydevex.Extensions.Functional;

/// <summary>
/// Being a record, equality compares all instance fields, including the private ones and the tag.
/// So two AnyOf&lt;int, string&gt; built from 5 are equal, while one built from "a" differs from
/// both.
/// </summary>
public sealed record AnyOf<T1, T2>
{
    /// <summary>
    /// None is 0 and is the enum's default. No constructor here assigns it, and every reader treats
    /// it as holding nothing.
    /// </summary>
    public enum Mode : byte
    {
        None,
        Value1,
        Value2,
    }

    /// <summary>
    /// A constructor assigns only the field matching _mode, and the others keep default. For a
    /// value type such as int, an unused field reads 0 rather than null.
    /// </summary>
    private readonly T1? _value1;
    private readonly T2? _value2;
    private readonly Mode _mode;
    
    /// <summary>
    /// Lets a T1 be used wherever the record is expected: for example, AnyOf&lt;int, string&gt; x =
    /// 5 gives Tag Value1. It calls the matching constructor, so the same null rules apply.
    /// </summary>
    public static implicit operator AnyOf<T1, T2>(T1 value)
    {
        return new AnyOf<T1, T2>(value);
    }

    public static implicit operator AnyOf<T1, T2>(T2 value)
    {
        return new AnyOf<T1, T2>(value);
    }

    /// <summary>
    /// Stores the value without a null check. A null reference is kept with tag Value1, after which
    /// HasValue1 and TryGetValue1 report false and Switch throws.
    /// </summary>
    public AnyOf(T1 value)
    {
        _value1 = value;
        _mode = Mode.Value1;
    }

    public AnyOf(T2 value)
    {
        _value2 = value;
        _mode = Mode.Value2;
    }

    /// <summary>
    /// Tag reports the constructor's choice even when the stored value is null, so it can say
    /// Value1 while HasValue1 says false.
    /// </summary>
    public Mode Tag => _mode;

    /// <summary>
    /// For a value type argument, T1? is T1 itself and the null test always passes, so this reduces
    /// to the tag check. MemberNotNullWhen lets the compiler treat Value1 as non-null after a true
    /// result.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && _value1 is not null;

    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && _value2 is not null;

    /// <summary>
    /// Returns default when the tag differs, which is null for reference types but a real-looking
    /// value for value types. An AnyOf&lt;int, string&gt; holding "x" gives Value1 == 0, so check
    /// HasValue1 or Tag before trusting a 0.
    /// </summary>
    public T1?  Value1 => HasValue1 ? _value1 : default;
    public T2?  Value2 => HasValue2 ? _value2 : default;

    /// <summary>
    /// Applies the same test as HasValue1 but hands back the value in one step. On false the out
    /// value is default, and NotNullWhen tells the compiler it is non-null only on true.
    /// </summary>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        if (_mode != Mode.Value1 || _value1 is null)
        {
            value = default;
            return false;
        }
        
        value = _value1;
        return true;
    }

    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (_mode != Mode.Value2 || _value2 is null)
        {
            value = default;
            return false;
        }
        
        value = _value2;
        return true;
    }

    /// <summary>
    /// Runs exactly one delegate, the one for the held tag; the other is never invoked. A None tag
    /// or a null stored value falls through to the InvalidOperationException, whose message names
    /// the tag, e.g. "Mode == Value1" for a null held under Value1.
    /// </summary>
    public void Switch(Action<T1> arg1, Action<T2> arg2)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            arg2(_value2);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Same dispatch as the void overload but returns the chosen delegate's result. Whatever that
    /// delegate throws propagates unchanged.
    /// </summary>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return arg1(_value1);
        }
        
        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return arg2(_value2);
        }
        
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// Because the method is async, the InvalidOperationException is not thrown at the call but
    /// stored in the returned Task, and it surfaces when that Task is awaited.
    /// </summary>
    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            await arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            await arg2(_value2);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Awaits the selected delegate's Task and returns its result, so a fault in that Task reaches
    /// the caller's await.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return await arg1(_value1);
        }

        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return await arg2(_value2);
        }

        throw new InvalidOperationException($"Mode == {_mode}");
    }
}

/// <summary>
/// Three-way form of the record above, with the same rules: one tag, one set field, and a value
/// counted as present only when its tag matches and it is not null.
/// </summary>
public sealed record AnyOf<T1, T2, T3>
{
    public enum Mode : byte
    {
        None,
        Value1,
        Value2,
        Value3,
    }

    private readonly T1? _value1;
    private readonly T2? _value2;
    private readonly T3? _value3;
    private readonly Mode _mode;
    
    /// <summary>
    /// One implicit conversion per type argument. Each picks the constructor for its own type, so
    /// the tag follows the static type of the expression being converted.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3>(T1 value)
    {
        return new AnyOf<T1, T2, T3>(value);
    }

    public static implicit operator AnyOf<T1, T2, T3>(T2 value)
    {
        return new AnyOf<T1, T2, T3>(value);
    }

    public static implicit operator AnyOf<T1, T2, T3>(T3 value)
    {
        return new AnyOf<T1, T2, T3>(value);
    }

    public AnyOf(T1 value)
    {
        _value1 = value;
        _mode = Mode.Value1;
    }

    public AnyOf(T2 value)
    {
        _value2 = value;
        _mode = Mode.Value2;
    }

    public AnyOf(T3 value)
    {
        _value3 = value;
        _mode = Mode.Value3;
    }

    public Mode Tag => _mode;

    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && _value1 is not null;

    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && _value2 is not null;

    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode == Mode.Value3 && _value3 is not null;

    /// <summary>
    /// Each property reads its own field only when HasValueN is true, so at most one of the three
    /// returns a stored value and the others give default.
    /// </summary>
    public T1?  Value1 => HasValue1 ? _value1 : default;
    public T2?  Value2 => HasValue2 ? _value2 : default;
    public T3?  Value3 => HasValue3 ? _value3 : default;

    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        if (_mode != Mode.Value1 || _value1 is null)
        {
            value = default;
            return false;
        }
        
        value = _value1;
        return true;
    }

    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (_mode != Mode.Value2 || _value2 is null)
        {
            value = default;
            return false;
        }
        
        value = _value2;
        return true;
    }

    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        if (_mode != Mode.Value3 || _value3 is null)
        {
            value = default;
            return false;
        }
        
        value = _value3;
        return true;
    }

    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            arg2(_value2);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            arg3(_value3);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Tests the tags in order 1, 2, 3 and returns from the first match. Since only one tag is
    /// held, the order never changes which delegate runs.
    /// </summary>
    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return arg1(_value1);
        }
        
        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null)
        {
            return arg3(_value3);
        }
        
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            await arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            await arg2(_value2);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            await arg3(_value3);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// As in the two-way version, a None tag or null value faults the returned Task rather than
    /// throwing at the call.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return await arg1(_value1);
        }

        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return await arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null)
        {
            return await arg3(_value3);
        }

        throw new InvalidOperationException($"Mode == {_mode}");
    }
}

/// <summary>
/// Four-way form, built like the two- and three-way records. Adding a type means a new tag, field,
/// constructor, conversion, accessor set and a branch in each Switch and SwitchAsync.
/// </summary>
public sealed record AnyOf<T1, T2, T3, T4>
{
    public enum Mode : byte
    {
        None,
        Value1,
        Value2,
        Value3,
        Value4,
    }

    private readonly T1? _value1;
    private readonly T2? _value2;
    private readonly T3? _value3;
    private readonly T4? _value4;
    private readonly Mode _mode;
    
    public static implicit operator AnyOf<T1, T2, T3, T4>(T1 value)
    {
        return new AnyOf<T1, T2, T3, T4>(value);
    }

    public static implicit operator AnyOf<T1, T2, T3, T4>(T2 value)
    {
        return new AnyOf<T1, T2, T3, T4>(value);
    }

    public static implicit operator AnyOf<T1, T2, T3, T4>(T3 value)
    {
        return new AnyOf<T1, T2, T3, T4>(value);
    }

    public static implicit operator AnyOf<T1, T2, T3, T4>(T4 value)
    {
        return new AnyOf<T1, T2, T3, T4>(value);
    }

    public AnyOf(T1 value)
    {
        _value1 = value;
        _mode = Mode.Value1;
    }

    public AnyOf(T2 value)
    {
        _value2 = value;
        _mode = Mode.Value2;
    }

    public AnyOf(T3 value)
    {
        _value3 = value;
        _mode = Mode.Value3;
    }

    public AnyOf(T4 value)
    {
        _value4 = value;
        _mode = Mode.Value4;
    }

    public Mode Tag => _mode;

    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && _value1 is not null;

    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && _value2 is not null;

    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode == Mode.Value3 && _value3 is not null;

    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => _mode == Mode.Value4 && _value4 is not null;

    public T1?  Value1 => HasValue1 ? _value1 : default;
    public T2?  Value2 => HasValue2 ? _value2 : default;
    public T3?  Value3 => HasValue3 ? _value3 : default;
    public T4?  Value4 => HasValue4 ? _value4 : default;

    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        if (_mode != Mode.Value1 || _value1 is null)
        {
            value = default;
            return false;
        }
        
        value = _value1;
        return true;
    }

    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (_mode != Mode.Value2 || _value2 is null)
        {
            value = default;
            return false;
        }
        
        value = _value2;
        return true;
    }

    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        if (_mode != Mode.Value3 || _value3 is null)
        {
            value = default;
            return false;
        }
        
        value = _value3;
        return true;
    }

    public bool TryGetValue4([NotNullWhen(true)] out T4? value)
    {
        if (_mode != Mode.Value4 || _value4 is null)
        {
            value = default;
            return false;
        }
        
        value = _value4;
        return true;
    }

    /// <summary>
    /// The if/else chain ends in the throw, so a None tag or a null under any of the four tags
    /// reaches it. For a null held under Value4 the message is "Mode == Value4".
    /// </summary>
    public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3, Action<T4> arg4)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            arg2(_value2);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            arg3(_value3);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            arg4(_value4);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return arg1(_value1);
        }
        
        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null)
        {
            return arg3(_value3);
        }
        
        if (_mode == Mode.Value4 && _value4 is not null)
        {
            return arg4(_value4);
        }
        
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3, Func<T4, Task> arg4)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            await arg1(_value1);
        }
        else if (_mode == Mode.Value2 && _value2 is not null)
        {
            await arg2(_value2);
        }
        else if (_mode == Mode.Value3 && _value3 is not null)
        {
            await arg3(_value3);
        }
        else if (_mode == Mode.Value4 && _value4 is not null)
        {
            await arg4(_value4);
        }
        else
        {
            throw new InvalidOperationException($"Mode == {_mode}");
        }
    }

    /// <summary>
    /// Each branch awaits and returns directly, so only one of the four delegates runs, and its
    /// Task's result or fault becomes this method's.
    /// </summary>
    public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3, Func<T4, Task<T>> arg4)
    {
        if (_mode == Mode.Value1 && _value1 is not null)
        {
            return await arg1(_value1);
        }

        if (_mode == Mode.Value2 && _value2 is not null)
        {
            return await arg2(_value2);
        }

        if (_mode == Mode.Value3 && _value3 is not null)
        {
            return await arg3(_value3);
        }

        if (_mode == Mode.Value4 && _value4 is not null)
        {
            return await arg4(_value4);
        }

        // Reached only when no branch matched, that is, for a None tag or a null stored value.
        // Inside this async method the throw faults the returned Task.
        throw new InvalidOperationException($"Mode == {_mode}");
    }
}
