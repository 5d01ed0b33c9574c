/*
 * Holds one value drawn from five possible types and records in a byte tag which constructor
 * supplied it. Values come in through the five constructors or the implicit conversions, which
 * forward to them. Callers read the value back through HasValueN/ValueN, TryGetValueN or the
 * Switch overloads. Each of these needs both a matching tag and a non-null stored value, so a null
 * passed in reads as absent and makes Switch throw.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Functional;

public sealed record AnyOf<T1, T2, T3, T4, T5>
{

  private readonly T1 _value1;
  private readonly T2 _value2;
  private readonly T3 _value3;
  private readonly T4 _value4;
  private readonly T5 _value5;
  /// <summary>
  /// Set once by whichever constructor ran; the other four slots keep their defaults, so record
  /// equality, which compares all six fields, matches two instances only when both tag and value
  /// agree.
  /// </summary>
  private readonly Mode _mode;

  /// <summary>
  /// If two type arguments are the same type, calls to these conversions and constructors become
  /// ambiguous at compile time.
  /// </summary>
  public static implicit operator AnyOf<T1, T2, T3, T4, T5>(T1 value)
   => new(value);

  public static implicit operator AnyOf<T1, T2, T3, T4, T5>(T2 value)
   => new(value);

  public static implicit operator AnyOf<T1, T2, T3, T4, T5>(T3 value)
   => new(value);

  public static implicit operator AnyOf<T1, T2, T3, T4, T5>(T4 value)
   => new(value);

  public static implicit operator AnyOf<T1, T2, T3, T4, T5>(T5 value)
   => new(value);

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

  public AnyOf(T5 value)
  {
    _value5 = value;
    _mode = Mode.Value5;
  }

  public Mode Tag => _mode;

  /// <summary>
  /// The attribute lets nullable analysis treat Value1 as non-null after a true check. This is
  /// false for a null stored under the Value1 tag even though Tag reports Value1.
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

  /// <summary>
  /// Yields default for an inactive slot. For example, with T2 = int and the tag on Value1, Value2
  /// returns 0, which looks the same as a stored 0, so check HasValue2 first.
  /// </summary>
  public T1? Value1 => HasValue1 ? _value1 : default;

  public T2? Value2 => HasValue2 ? _value2 : default;

  public T3? Value3 => HasValue3 ? _value3 : default;

  public T4? Value4 => HasValue4 ? _value4 : default;

  public T5? Value5 => HasValue5 ? _value5 : default;

  /// <summary>
  /// Runs the same test as HasValue1 but reads the value in the same call.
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

  public bool TryGetValue5([NotNullWhen(true)] out T5? value)
  {
    if (_mode != Mode.Value5 || _value5 is null)
    {
      value = default;
      return false;
    }

    value = _value5;
    return true;
  }

  /// <summary>
  /// At most one branch can match because the tag names a single slot, so exactly one handler runs
  /// or none does. The throw covers a tag of None or a null stored value, with a message such as
  /// "Mode == Value3".
  /// </summary>
  public void Switch(Action<T1> arg1, Action<T2> arg2, Action<T3> arg3, Action<T4> arg4, Action<T5> arg5)
  {
    if (_mode == Mode.Value1 && _value1 is not null)
    {
      arg1(_value1);
      return;
    }

    if (_mode == Mode.Value2 && _value2 is not null)
    {
      arg2(_value2);
      return;
    }

    if (_mode == Mode.Value3 && _value3 is not null)
    {
      arg3(_value3);
      return;
    }

    if (_mode == Mode.Value4 && _value4 is not null)
    {
      arg4(_value4);
      return;
    }

    if (_mode == Mode.Value5 && _value5 is not null)
    {
      arg5(_value5);
      return;
    }

    throw new InvalidOperationException($"Mode == {_mode}");
  }

  /// <summary>
  /// Returns the chosen handler's result; the other four delegates are never invoked.
  /// </summary>
  public T Switch<T>(Func<T1, T> arg1, Func<T2, T> arg2, Func<T3, T> arg3, Func<T4, T> arg4, Func<T5, T> arg5)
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

    if (_mode == Mode.Value5 && _value5 is not null)
    {
      return arg5(_value5);
    }

    throw new InvalidOperationException($"Mode == {_mode}");
  }

  /// <summary>
  /// Because the method is async, the InvalidOperationException below is stored on the returned
  /// task and surfaces on await, not at the call.
  /// </summary>
  public async Task SwitchAsync(Func<T1, Task> arg1, Func<T2, Task> arg2, Func<T3, Task> arg3, Func<T4, Task> arg4, Func<T5, Task> arg5)
  {
    if (_mode == Mode.Value1 && _value1 is not null)
    {
      await arg1(_value1);
      return;
    }

    if (_mode == Mode.Value2 && _value2 is not null)
    {
      await arg2(_value2);
      return;
    }

    if (_mode == Mode.Value3 && _value3 is not null)
    {
      await arg3(_value3);
      return;
    }

    if (_mode == Mode.Value4 && _value4 is not null)
    {
      await arg4(_value4);
      return;
    }

    if (_mode == Mode.Value5 && _value5 is not null)
    {
      await arg5(_value5);
      return;
    }

    throw new InvalidOperationException($"Mode == {_mode}");
  }

  /// <summary>
  /// Awaits the chosen handler and passes its result or exception through the returned task.
  /// </summary>
  public async Task<T> SwitchAsync<T>(Func<T1, Task<T>> arg1, Func<T2, Task<T>> arg2, Func<T3, Task<T>> arg3, Func<T4, Task<T>> arg4, Func<T5, Task<T>> arg5)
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

    if (_mode == Mode.Value5 && _value5 is not null)
    {
      return await arg5(_value5);
    }

    throw new InvalidOperationException($"Mode == {_mode}");
  }

  /// <summary>
  /// Byte-backed; None is 0, the enum's default, and no constructor assigns it.
  /// </summary>
  public enum Mode : byte
  {
    None,
    Value1,
    Value2,
    Value3,
    Value4,
    Value5
  }

}
