/*
 * Holds values keyed by Guid that token handlers share while reading. Per-key locks make SetValue
 * ignore writes. Clone copies the dictionary and the lock set, so a range can change its own state
 * without touching the original. The stored objects themselves are still shared.
 */
using System;
using System.Collections.Generic;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 読み上げ中の状態。トークンハンドラーが Guid をキーとして値を共有する
/// </summary>
public sealed class TokenHandlerState
{
    private readonly Dictionary<Guid, object?> _values;
    /// <summary>
    /// Locks only block SetValue. Clear drops them together with locked values, and a locked key
    /// that has no value still reads as default.
    /// </summary>
    private readonly HashSet<Guid> _locks;

    public TokenHandlerState() : this(new(), new())
    {
    }

    private TokenHandlerState(Dictionary<Guid, object?> values, HashSet<Guid> locks)
    {
        _values = values;
        _locks = locks;
    }

    /// <summary>
    /// 値を取得する。無い場合や型が異なる場合は既定値を返す
    /// </summary>
    public T? GetValue<T>(Guid key)
        => _values.TryGetValue(key, out var value) && value is T t ? t : default;

    /// <summary>
    /// 値を設定する。ロックされているキーは変更しない
    /// </summary>
    public void SetValue<T>(Guid key, T value)
    {
        if (_locks.Contains(key)) return;
        // A null value is stored as well, but GetValue returns default for it because null never
        // matches T.
        _values[key] = value;
    }

    /// <summary>
    /// すべての値とロックを消去する
    /// </summary>
    public void Clear()
    {
        _values.Clear();
        _locks.Clear();
    }

    /// <summary>
    /// キーのロックを設定・解除し、変更前にロックされていたかを返す
    /// </summary>
    public bool SetLock(Guid key, bool locked)
        => locked ? !_locks.Add(key) : _locks.Remove(key);

    /// <summary>
    /// 値とロックを複製する。値そのものは共有される
    /// </summary>
    public TokenHandlerState Clone() => new(new(_values), new(_locks));
}
