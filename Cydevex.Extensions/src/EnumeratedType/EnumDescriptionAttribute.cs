namespace Cydevex.Extensions.EnumeratedType;

/// <summary>
/// Enum の Description 属性を保持する
/// </summary>
/// <param name="description">説明</param>
[AttributeUsage(System.AttributeTargets.Field)]
public class EnumDescriptionAttribute(string description) : Attribute
{
    /// <summary>
    /// Enum の Description
    /// </summary>
    public string Description { get; } = description;
}
