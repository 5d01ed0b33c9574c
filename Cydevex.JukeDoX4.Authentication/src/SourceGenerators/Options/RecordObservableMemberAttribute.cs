/*
 * Marks a single class or struct, not inherited, with a record type and three settings: the
 * record's property name (default "CurrentValue"), a member name prefix (default "Internal") and
 * whether to generate the record property (default off).
 */
namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute(
        Type recordType,
        string recordProperty = "CurrentValue",
        string generateMemberPrefix = "Internal",
        bool generateRecordProperty = false
    ) : Attribute
{
    public Type RecordType { get; } = recordType;
    public string RecordProperty { get; } = recordProperty;
    public string GenerateMemberPrefix { get; } = generateMemberPrefix;
    public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
