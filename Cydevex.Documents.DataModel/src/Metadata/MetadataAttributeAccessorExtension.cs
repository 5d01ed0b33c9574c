/*
 * Extension methods that read a member's metadata name, availability or description from the
 * attribute table built by MetadataAttributeAccessor.
 */
namespace Cydevex.Documents.DataModel.Metadata;

public static class MetadataAttributeAccessorExtension
{
    /// <summary>
    /// The result is null both when the value is not a declared member, such as a cast number, and
    /// when the member has no attribute.
    /// </summary>
    public static string? GetName<TEnum>(
        this TEnum enumValue)
        where TEnum : struct, Enum
        =>
        MetadataAttributeAccessor<TEnum>.Cache.TryGetValue(
            enumValue,
            out var attribute) ?
        attribute?.Name :
        null;

    /// <summary>
    /// Gives null rather than a default availability when no attribute is found.
    /// </summary>
    public static MetadataAvailability? Availability<TEnum>(
        this TEnum enumValue)
        where TEnum : struct, Enum
        =>
        MetadataAttributeAccessor<TEnum>.Cache.TryGetValue(
            enumValue,
            out var attribute) ?
        attribute?.Availability :
        null;

    public static string? GetDescription<TEnum>(
        this TEnum enumValue)
        where TEnum : struct, Enum
        =>
        MetadataAttributeAccessor<TEnum>.Cache.TryGetValue(
            enumValue,
            out var attribute) ?
        attribute?.Description :
        null;
}
