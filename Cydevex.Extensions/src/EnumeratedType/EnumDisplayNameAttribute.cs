namespace Cydevex.Extensions.EnumeratedType;

/// <summary>
/// Enum の Name 属性を保持する
/// </summary>
/// <param name="displayName">表示名</param>
[AttributeUsage(System.AttributeTargets.Field)]
public class EnumDisplayNameAttribute(string displayName) : Attribute
{
    /// <summary>
    /// Enum.DisplayName
    /// </summary>
    public string DisplayName { get; } = displayName;
}
