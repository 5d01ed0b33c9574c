/*
 * Marks one class or struct, not inherited by subclasses, and records a record type plus three
 * settings: the property name to read, "CurrentValue" by default; a prefix for generated members,
 * "Internal" by default; and a GenerateRecordProperty flag, false by default.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

/// <summary>
/// レコードのメンバをObservableMemberとして生成します
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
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
