/*
 * Tags one class or struct, not inherited, with a required record type and three optional
 * settings, kept in read-only properties.
 */
namespace Cydevex.SourceGenerators.Options;
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// Only recordType must be given: passing typeof(T) alone stores RecordProperty "CurrentValue",
    /// GenerateMemberPrefix "Internal" and GenerateRecordProperty false.
    /// </summary>
    public RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false)
    {
        RecordType = recordType;
        RecordProperty = recordProperty;
        GenerateMemberPrefix = generateMemberPrefix;
        GenerateRecordProperty = generateRecordProperty;
    }
    public Type RecordType { get; }
    public string RecordProperty { get; }
    public string GenerateMemberPrefix { get; }

    /// <summary>
    /// False unless the fourth argument is passed as true.
    /// </summary>
    public bool GenerateRecordProperty { get; }
}
