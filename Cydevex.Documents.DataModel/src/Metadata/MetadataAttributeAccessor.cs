/*
 * Builds, once per enum type, a table from each member to its DocumentMetadataAttribute and a
 * table from attribute names back to members.
 */
using System.Reflection;

namespace Cydevex.Documents.DataModel.Metadata;

public static class MetadataAttributeAccessor<TEnum>
    where TEnum : struct, Enum
{
    static MetadataAttributeAccessor()
    {
        var type = typeof(TEnum);
        Cache = new Dictionary<TEnum, DocumentMetadataAttribute?>();
        NameCache = new();
        // The type filter keeps only the enum's own members.
        foreach (var fi in type.GetFields().Where(fi => fi.FieldType == type))
        {
            var enumValue = (TEnum)fi.GetValue(null)!;
            var attribute = fi.GetCustomAttribute(typeof(DocumentMetadataAttribute)) as DocumentMetadataAttribute;
            // Members without the attribute map to null and stay out of NameCache, and a repeated
            // enum value or attribute name makes Add throw.
            Cache.Add(enumValue, attribute);
            if (attribute != null)
            {
                NameCache.Add(attribute.Name, enumValue);
            }
        }
    }

    public static Dictionary<TEnum, DocumentMetadataAttribute?> Cache { get; }
    public static Dictionary<string, TEnum?> NameCache { get; }

    public static TEnum? Find(
        string name)
    {
        // The name lookup is case-sensitive, and an unknown name gives null.
        if (NameCache.TryGetValue(name, out var value))
        {
            return value;
        }
        return null;
    }
}
