/*
 * Attribute, placed at most once on a class or struct and not inherited, that records a record
 * type and three settings: a property name defaulting to "CurrentValue", a member prefix
 * defaulting to "Internal", and a flag defaulting to false.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : System.Attribute
{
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
