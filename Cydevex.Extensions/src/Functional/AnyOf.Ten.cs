using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Cydevex.Extensions.Functional;

/// <summary>
/// 以下のみを返すことを表すレコード。
/// - <typeparamref name="T1"/>, <typeparamref name="T2"/>, <typeparamref name="T3"/>, 
///   <typeparamref name="T4"/>, <typeparamref name="T5"/>, <typeparamref name="T6"/>,
///   <typeparamref name="T7"/>, <typeparamref name="T8"/>, <typeparamref name="T9"/>,または<typeparamref name="T10"/>
///   （パターンマッチングする時の値）
/// - None (null)
/// </summary>
/// <typeparam name="T1">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T2">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T3">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T4">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T5">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T6">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T7">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T8">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T9">パターンマッチングによって取りうる型</typeparam>
/// <typeparam name="T10">パターンマッチングによって取りうる型</typeparam>
public sealed record AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
{
    /// <summary>
    /// Each conversion forwards to the matching constructor. When two type arguments are the same
    /// type, say T1 and T2 are both string, the caller's conversion or constructor call matches two
    /// overloads and will not compile, so that kind must be built some other way.
    /// </summary>
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T1 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T2 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T3 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T4 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T5 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T6 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T7 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T8 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T9 value) => new(value);
    public static implicit operator AnyOf<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T10 value) => new(value);


    /// <summary>
    /// Storing null here still sets Mode.Value1, so Tag says Value1 while HasValue1 is false and
    /// every Switch overload throws. Callers that may pass null should check HasValue1, not only
    /// Tag.
    /// </summary>
    public AnyOf(T1 value)
    {
        _value1 = value;
        _mode = Mode.Value1;
    }

    /// <summary>
    /// As with the first constructor, only _value2 and _mode are set here. All other value fields
    /// keep their defaults, and the accessors never read them because each one checks _mode first.
    /// </summary>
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

    public AnyOf(T6 value)
    {
        _value6 = value;
        _mode = Mode.Value6;
    }

    public AnyOf(T7 value)
    {
        _value7 = value;
        _mode = Mode.Value7;
    }

    public AnyOf(T8 value)
    {
        _value8 = value;
        _mode = Mode.Value8;
    }

    public AnyOf(T9 value)
    {
        _value9 = value;
        _mode = Mode.Value9;
    }

    public AnyOf(T10 value)
    {
        _value10 = value;
        _mode = Mode.Value10;
    }

    /// <summary>
    /// The fields are readonly and set only in constructors, so an instance never changes kind
    /// after creation. Holding all ten fields side by side costs space for every type argument,
    /// even though only one field is ever meaningful.
    /// </summary>
    private readonly T1 _value1;
    private readonly T2 _value2;
    private readonly T3 _value3;
    private readonly T4 _value4;
    private readonly T5 _value5;
    private readonly T6 _value6;
    private readonly T7 _value7;
    private readonly T8 _value8;
    private readonly T9 _value9;
    private readonly T10 _value10;
    /// <summary>
    /// Mode.None is 0, the default for this field, but every constructor shown sets one of Value1
    /// to Value10, so Tag names the kind that was passed in even when the value passed was null.
    /// </summary>
    private readonly Mode _mode;

    #region HasValue and Value

    /// <summary>
    /// 現在保持している値の種類
    /// </summary>
    public Mode Tag => _mode;

    /// <summary>
    /// <see cref="Value1"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value1))]
    public bool HasValue1 => _mode == Mode.Value1 && !ReferenceEquals(_value1, null);

    /// <summary>
    /// <see cref="Value2"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value2))]
    public bool HasValue2 => _mode == Mode.Value2 && !ReferenceEquals(_value2, null);

    /// <summary>
    /// <see cref="Value3"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value3))]
    public bool HasValue3 => _mode == Mode.Value3 && !ReferenceEquals(_value3, null);

    /// <summary>
    /// <see cref="Value4"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value4))]
    public bool HasValue4 => _mode == Mode.Value4 && !ReferenceEquals(_value4, null);

    /// <summary>
    /// <see cref="Value5"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value5))]
    public bool HasValue5 => _mode == Mode.Value5 && !ReferenceEquals(_value5, null);

    /// <summary>
    /// <see cref="Value6"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value6))]
    public bool HasValue6 => _mode == Mode.Value6 && !ReferenceEquals(_value6, null);

    /// <summary>
    /// <see cref="Value7"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value7))]
    public bool HasValue7 => _mode == Mode.Value7 && !ReferenceEquals(_value7, null);

    /// <summary>
    /// <see cref="Value8"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value8))]
    public bool HasValue8 => _mode == Mode.Value8 && !ReferenceEquals(_value8, null);

    /// <summary>
    /// <see cref="Value9"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value9))]
    public bool HasValue9 => _mode == Mode.Value9 && !ReferenceEquals(_value9, null);

    /// <summary>
    /// <see cref="Value10"/>の値を取得できるかどうか
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value10))]
    public bool HasValue10 => _mode == Mode.Value10 && !ReferenceEquals(_value10, null);

    /// <summary>
    /// <see cref="Value1"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T1? Value1 => HasValue1 ? _value1 : default;

    /// <summary>
    /// <see cref="Value2"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T2? Value2 => HasValue2 ? _value2 : default;

    /// <summary>
    /// <see cref="Value3"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T3? Value3 => HasValue3 ? _value3 : default;

    /// <summary>
    /// <see cref="Value4"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T4? Value4 => HasValue4 ? _value4 : default;

    /// <summary>
    /// <see cref="Value5"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T5? Value5 => HasValue5 ? _value5 : default;

    /// <summary>
    /// <see cref="Value6"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T6? Value6 => HasValue6 ? _value6 : default;

    /// <summary>
    /// <see cref="Value7"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T7? Value7 => HasValue7 ? _value7 : default;

    /// <summary>
    /// <see cref="Value8"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T8? Value8 => HasValue8 ? _value8 : default;

    /// <summary>
    /// <see cref="Value9"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T9? Value9 => HasValue9 ? _value9 : default;

    /// <summary>
    /// <see cref="Value10"/>の値を取得する。取得できない場合はdefaultが返却される。
    /// </summary>
    public T10? Value10 => HasValue10 ? _value10 : default;


    /// <summary>
    /// <see cref="Value1"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value1"/>の値。
    /// <see cref="Value1"/>の値を取得できない場合はdefault``(``Value1``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue1([NotNullWhen(true)] out T1? value)
    {
        // This repeats the HasValue1 test inline and does not call it. Keep the two tests the same
        // so TryGetValue1, HasValue1 and Value1 always agree.
        if (_mode == Mode.Value1 && !ReferenceEquals(_value1, null))
        {
            value = _value1;
            return true;
        }

        // The out value is set on every path because an out parameter must be assigned before
        // return. On failure it is default(T1), which is 0 for int and not only null.
        value = default(T1);
        return false;
    }

    /// <summary>
    /// <see cref="Value2"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value2"/>の値。
    /// <see cref="Value2"/>の値を取得できない場合はdefault``(``Value2``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue2([NotNullWhen(true)] out T2? value)
    {
        if (_mode == Mode.Value2 && !ReferenceEquals(_value2, null))
        {
            value = _value2;
            return true;
        }

        value = default(T2);
        return false;
    }

    /// <summary>
    /// <see cref="Value3"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value3"/>の値。
    /// <see cref="Value3"/>の値を取得できない場合はdefault``(``Value3``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue3([NotNullWhen(true)] out T3? value)
    {
        if (_mode == Mode.Value3 && !ReferenceEquals(_value3, null))
        {
            value = _value3;
            return true;
        }

        value = default(T3);
        return false;
    }

    /// <summary>
    /// <see cref="Value4"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value4"/>の値。
    /// <see cref="Value4"/>の値を取得できない場合はdefault``(``Value4``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue4([NotNullWhen(true)] out T4? value)
    {
        if (_mode == Mode.Value4 && !ReferenceEquals(_value4, null))
        {
            value = _value4;
            return true;
        }

        value = default(T4);
        return false;
    }

    /// <summary>
    /// <see cref="Value5"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value5"/>の値。
    /// <see cref="Value5"/>の値を取得できない場合はdefault``(``Value5``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue5([NotNullWhen(true)] out T5? value)
    {
        if (_mode == Mode.Value5 && !ReferenceEquals(_value5, null))
        {
            value = _value5;
            return true;
        }

        value = default(T5);
        return false;
    }

    /// <summary>
    /// <see cref="Value6"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value6"/>の値。
    /// <see cref="Value6"/>の値を取得できない場合はdefault``(``Value6``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue6([NotNullWhen(true)] out T6? value)
    {
        if (_mode == Mode.Value6 && !ReferenceEquals(_value6, null))
        {
            value = _value6;
            return true;
        }

        value = default(T6);
        return false;
    }

    /// <summary>
    /// <see cref="Value7"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value7"/>の値。
    /// <see cref="Value7"/>の値を取得できない場合はdefault``(``Value7``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue7([NotNullWhen(true)] out T7? value)
    {
        if (_mode == Mode.Value7 && !ReferenceEquals(_value7, null))
        {
            value = _value7;
            return true;
        }

        value = default(T7);
        return false;
    }

    /// <summary>
    /// <see cref="Value8"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value8"/>の値。
    /// <see cref="Value8"/>の値を取得できない場合はdefault``(``Value8``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue8([NotNullWhen(true)] out T8? value)
    {
        if (_mode == Mode.Value8 && !ReferenceEquals(_value8, null))
        {
            value = _value8;
            return true;
        }

        value = default(T8);
        return false;
    }

    /// <summary>
    /// <see cref="Value9"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value9"/>の値。
    /// <see cref="Value9"/>の値を取得できない場合はdefault``(``Value9``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue9([NotNullWhen(true)] out T9? value)
    {
        if (_mode == Mode.Value9 && !ReferenceEquals(_value9, null))
        {
            value = _value9;
            return true;
        }

        value = default(T9);
        return false;
    }

    /// <summary>
    /// <see cref="Value10"/>の値を取得を試みる
    /// </summary>
    /// <param name="value">
    /// <see cref="Value10"/>の値。
    /// <see cref="Value10"/>の値を取得できない場合はdefault``(``Value10``)``
    /// </param>
    /// <returns>
    /// 取得できたらtrue 取得できなかったらfalse
    /// </returns>
    public bool TryGetValue10([NotNullWhen(true)] out T10? value)
    {
        if (_mode == Mode.Value10 && !ReferenceEquals(_value10, null))
        {
            value = _value10;
            return true;
        }

        value = default(T10);
        return false;
    }

    #endregion

    /// <summary>
    /// パターンマッチングを行う
    /// </summary>
    /// <param name="arg1"><see cref="Value1"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg2"><see cref="Value2"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg3"><see cref="Value3"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg4"><see cref="Value4"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg5"><see cref="Value5"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg6"><see cref="Value6"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg7"><see cref="Value7"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg8"><see cref="Value8"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg9"><see cref="Value9"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg10"><see cref="Value10"/>の値が設定されている場合に実行される処理</param>
    /// <exception cref="InvalidOperationException">
    /// <see cref="Tag"/>の値が<see cref="Mode.None"/>のとき
    /// </exception>
    public void Switch(
        Action<T1> arg1,
        Action<T2> arg2,
        Action<T3> arg3,
        Action<T4> arg4,
        Action<T5> arg5,
        Action<T6> arg6,
        Action<T7> arg7,
        Action<T8> arg8,
        Action<T9> arg9,
        Action<T10> arg10)
    {
        // Only one branch can match, because _mode holds exactly one kind, so the order of these
        // checks does not matter. Only the handler for the held kind is invoked. The other nine
        // are never called and may be anything, but the matching one must not be null or the call
        // throws.
        if (_mode == Mode.Value1 && !ReferenceEquals(_value1, null))
        {
            arg1(_value1);
            return;
        }

        if (_mode == Mode.Value2 && !ReferenceEquals(_value2, null))
        {
            arg2(_value2);
            return;
        }

        if (_mode == Mode.Value3 && !ReferenceEquals(_value3, null))
        {
            arg3(_value3);
            return;
        }

        if (_mode == Mode.Value4 && !ReferenceEquals(_value4, null))
        {
            arg4(_value4);
            return;
        }

        if (_mode == Mode.Value5 && !ReferenceEquals(_value5, null))
        {
            arg5(_value5);
            return;
        }

        if (_mode == Mode.Value6 && !ReferenceEquals(_value6, null))
        {
            arg6(_value6);
            return;
        }

        if (_mode == Mode.Value7 && !ReferenceEquals(_value7, null))
        {
            arg7(_value7);
            return;
        }

        if (_mode == Mode.Value8 && !ReferenceEquals(_value8, null))
        {
            arg8(_value8);
            return;
        }

        if (_mode == Mode.Value9 && !ReferenceEquals(_value9, null))
        {
            arg9(_value9);
            return;
        }

        if (_mode == Mode.Value10 && !ReferenceEquals(_value10, null))
        {
            arg10(_value10);
            return;
        }

        // This is reached when Tag is None, and also when Tag names a kind whose stored value is
        // null. The message shows the Tag, so a "Mode == Value3" failure means a null was stored
        // as the third kind.
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// パターンマッチングを行う
    /// </summary>
    /// <param name="arg1"><see cref="Value1"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg2"><see cref="Value2"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg3"><see cref="Value3"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg4"><see cref="Value4"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg5"><see cref="Value5"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg6"><see cref="Value6"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg7"><see cref="Value7"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg8"><see cref="Value8"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg9"><see cref="Value9"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg10"><see cref="Value10"/>の値が設定されている場合に実行される処理</param>
    /// <returns>
    /// 選択されたパターンに設定されている処理の戻り値
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// <see cref="Tag"/>の値が<see cref="Mode.None"/>のとき
    /// </exception>
    public T Switch<T>(
        Func<T1, T> arg1,
        Func<T2, T> arg2,
        Func<T3, T> arg3,
        Func<T4, T> arg4,
        Func<T5, T> arg5,
        Func<T6, T> arg6,
        Func<T7, T> arg7,
        Func<T8, T> arg8,
        Func<T9, T> arg9,
        Func<T10, T> arg10)
    {
        // The result is whatever the chosen handler returns, with no conversion. Every handler
        // must produce the same T, and a handler may itself return null or default.
        if (_mode == Mode.Value1 && !ReferenceEquals(_value1, null))
            return arg1(_value1);

        if (_mode == Mode.Value2 && !ReferenceEquals(_value2, null))
            return arg2(_value2);

        if (_mode == Mode.Value3 && !ReferenceEquals(_value3, null))
            return arg3(_value3);

        if (_mode == Mode.Value4 && !ReferenceEquals(_value4, null))
            return arg4(_value4);

        if (_mode == Mode.Value5 && !ReferenceEquals(_value5, null))
            return arg5(_value5);

        if (_mode == Mode.Value6 && !ReferenceEquals(_value6, null))
            return arg6(_value6);

        if (_mode == Mode.Value7 && !ReferenceEquals(_value7, null))
            return arg7(_value7);

        if (_mode == Mode.Value8 && !ReferenceEquals(_value8, null))
            return arg8(_value8);

        if (_mode == Mode.Value9 && !ReferenceEquals(_value9, null))
            return arg9(_value9);

        if (_mode == Mode.Value10 && !ReferenceEquals(_value10, null))
            return arg10(_value10);

        // Throwing here, instead of returning default(T), keeps a None or null-held value from
        // passing silently as a valid result.
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// パターンマッチングを行う
    /// </summary>
    /// <param name="arg1"><see cref="Value1"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg2"><see cref="Value2"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg3"><see cref="Value3"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg4"><see cref="Value4"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg5"><see cref="Value5"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg6"><see cref="Value6"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg7"><see cref="Value7"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg8"><see cref="Value8"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg9"><see cref="Value9"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg10"><see cref="Value10"/>の値が設定されている場合に実行される処理</param>
    /// <returns>
    /// パターンマッチングによって実行された処理の非同期操作を表すタスク
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// <see cref="Tag"/>の値が<see cref="Mode.None"/>のとき
    /// </exception>
    public async Task SwitchAsync(
        Func<T1, Task> arg1,
        Func<T2, Task> arg2,
        Func<T3, Task> arg3,
        Func<T4, Task> arg4,
        Func<T5, Task> arg5,
        Func<T6, Task> arg6,
        Func<T7, Task> arg7,
        Func<T8, Task> arg8,
        Func<T9, Task> arg9,
        Func<T10, Task> arg10)
    {
        // Because this method is async, the InvalidOperationException at the end does not throw at
        // the call. It is stored in the returned Task and surfaces only when that task is awaited
        // or observed.
        if (_mode == Mode.Value1 && !ReferenceEquals(_value1, null))
        {
            // Awaiting the handler here means the returned task completes only after the handler's
            // task does. Exceptions from the handler flow out through the same task.
            await arg1(_value1);
            return;
        }

        if (_mode == Mode.Value2 && !ReferenceEquals(_value2, null))
        {
            await arg2(_value2);
            return;
        }

        if (_mode == Mode.Value3 && !ReferenceEquals(_value3, null))
        {
            await arg3(_value3);
            return;
        }

        if (_mode == Mode.Value4 && !ReferenceEquals(_value4, null))
        {
            await arg4(_value4);
            return;
        }

        if (_mode == Mode.Value5 && !ReferenceEquals(_value5, null))
        {
            await arg5(_value5);
            return;
        }

        if (_mode == Mode.Value6 && !ReferenceEquals(_value6, null))
        {
            await arg6(_value6);
            return;
        }

        if (_mode == Mode.Value7 && !ReferenceEquals(_value7, null))
        {
            await arg7(_value7);
            return;
        }

        if (_mode == Mode.Value8 && !ReferenceEquals(_value8, null))
        {
            await arg8(_value8);
            return;
        }

        if (_mode == Mode.Value9 && !ReferenceEquals(_value9, null))
        {
            await arg9(_value9);
            return;
        }

        if (_mode == Mode.Value10 && !ReferenceEquals(_value10, null))
        {
            await arg10(_value10);
            return;
        }

        // As in the synchronous Switch, a null stored value lands here even though Tag is not
        // None. With async, the fault shows up only on await.
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// パターンマッチングを行う
    /// </summary>
    /// <param name="arg1"><see cref="Value1"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg2"><see cref="Value2"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg3"><see cref="Value3"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg4"><see cref="Value4"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg5"><see cref="Value5"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg6"><see cref="Value6"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg7"><see cref="Value7"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg8"><see cref="Value8"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg9"><see cref="Value9"/>の値が設定されている場合に実行される処理</param>
    /// <param name="arg10"><see cref="Value10"/>の値が設定されている場合に実行される処理</param>
    /// <returns>
    /// 非同期のパターンマッチング処理の戻り値を含むタスク
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// <see cref="Tag"/>の値が<see cref="Mode.None"/>のとき
    /// </exception>
    public async Task<T> SwitchAsync<T>(
        Func<T1, Task<T>> arg1,
        Func<T2, Task<T>> arg2,
        Func<T3, Task<T>> arg3,
        Func<T4, Task<T>> arg4,
        Func<T5, Task<T>> arg5,
        Func<T6, Task<T>> arg6,
        Func<T7, Task<T>> arg7,
        Func<T8, Task<T>> arg8,
        Func<T9, Task<T>> arg9,
        Func<T10, Task<T>> arg10)
    {
        // Each branch awaits and returns the handler's result, so a faulted handler task faults
        // the returned task with the same exception.
        if (_mode == Mode.Value1 && !ReferenceEquals(_value1, null))
            return await arg1(_value1);

        if (_mode == Mode.Value2 && !ReferenceEquals(_value2, null))
            return await arg2(_value2);

        if (_mode == Mode.Value3 && !ReferenceEquals(_value3, null))
            return await arg3(_value3);

        if (_mode == Mode.Value4 && !ReferenceEquals(_value4, null))
            return await arg4(_value4);

        if (_mode == Mode.Value5 && !ReferenceEquals(_value5, null))
            return await arg5(_value5);

        if (_mode == Mode.Value6 && !ReferenceEquals(_value6, null))
            return await arg6(_value6);

        if (_mode == Mode.Value7 && !ReferenceEquals(_value7, null))
            return await arg7(_value7);

        if (_mode == Mode.Value8 && !ReferenceEquals(_value8, null))
            return await arg8(_value8);

        if (_mode == Mode.Value9 && !ReferenceEquals(_value9, null))
            return await arg9(_value9);

        if (_mode == Mode.Value10 && !ReferenceEquals(_value10, null))
            return await arg10(_value10);

        // Same rule as the other overloads: None or a null held value ends in a faulted task, not
        // a default result.
        throw new InvalidOperationException($"Mode == {_mode}");
    }

    /// <summary>
    /// 保持している値の種類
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
        Value8 = 8,
        Value9 = 9,
        Value10 = 10,
    }
}
