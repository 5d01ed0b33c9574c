using System;
using Cydevex.Extensions.EnumeratedType;

namespace Cydevex.JukeDoX4.Playback.Setting;

/// <summary>
/// 列挙型の値と表示名のモデル。
/// </summary>
public abstract class EnumViewModel
{
    protected EnumViewModel(Enum value, string description, bool hide = false)
    {
        Value = value;
        Description = description;
        Hide = hide;
    }

    /// <summary>
    /// 列挙値。
    /// </summary>
    public Enum Value { get; }
    
    /// <summary>
    /// 非表示判定。
    /// </summary>
    public bool Hide { get; }
    
    /// <summary>
    /// 説明文。
    /// </summary>
    public string Description { get; }

    /// <summary>
    /// 表示文字列。
    /// </summary>
    public string DisplayValue => Value.GetDisplayName<Enum>() ?? Value.ToString();
}

/// <summary>
/// 列挙型の値と表示名のモデル。
/// </summary>
public sealed class EnumViewModel<T> : EnumViewModel where T : struct, Enum
{
    /// <summary>
    /// The base receives the value boxed as Enum so lists of mixed enum types can share one model.
    /// </summary>
    public EnumViewModel(T value, string description, bool hide = false) : base(value, description, hide)
    {
        // Kept separately so bindings get the typed value without casting.
        Value = value;
    }

    /// <summary>
    /// 列挙値。
    /// </summary>
    public new T Value { get; }
}
