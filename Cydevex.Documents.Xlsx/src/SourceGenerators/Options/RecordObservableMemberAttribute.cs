/*
 * Single-use, non-inherited class or struct attribute storing a record type plus three settings: a
 * property name ("CurrentValue" by default), a member prefix ("Internal" by default) and a flag
 * for generating the record property, off by default.
 */
namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
	public RecordObservableMemberAttribute(Type recordType,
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
