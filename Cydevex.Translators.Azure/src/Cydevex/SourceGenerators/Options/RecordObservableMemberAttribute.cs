/*
 * Attribute placed at most once, not inherited, on a class or struct, that stores a record type
 * plus three options: the property name ("CurrentValue" by default), a member prefix ("Internal"
 * by default) and a flag for a record property.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute(
    Type recordType,
    string recordProperty = "CurrentValue",
    string generateMemberPrefix = "Internal",
    bool generateRecordProperty = false) : Attribute
{
    public Type RecordType { get; } = recordType;

    public string RecordProperty { get; } = recordProperty;

    public string GenerateMemberPrefix { get; } = generateMemberPrefix;

    /// <summary>
    /// Defaults to false; the attribute only holds the value.
    /// </summary>
    public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
