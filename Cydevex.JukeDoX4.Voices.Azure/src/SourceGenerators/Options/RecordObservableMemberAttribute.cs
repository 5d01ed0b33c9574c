/*
 * Attribute allowed once on a class or struct, not inherited, that names a record type and one of
 * its properties, along with settings for generated members.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// Only recordType is required. By default, the property used is CurrentValue, generated
    /// members take the prefix Internal, and the record property is not generated.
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

    public bool GenerateRecordProperty { get; }
}
