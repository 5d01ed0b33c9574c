/*
 * Marks a class or struct, at most once and without inheritance, with a record type and three
 * settings, each stored unchanged in a get-only property.
 */
namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// Only recordType is required; the other three arguments fall back to CurrentValue, Internal
    /// and false.
    /// </summary>
    public RecordObservableMemberAttribute(
        Type recordType,
        string recordProperty = "CurrentValue",
        string generateMemberPrefix = "Internal",
        bool generateRecordProperty = false)
    {
        RecordType = recordType;
        RecordProperty = recordProperty;
        GenerateMemberPrefix = generateMemberPrefix;
        GenerateRecordProperty = generateRecordProperty;
    }

    public Type RecordType { get; }
    public string RecordProperty { get; }
    public string GenerateMemberPrefix { get; }
    public bool GenerateRecordProperty { get; }
}
