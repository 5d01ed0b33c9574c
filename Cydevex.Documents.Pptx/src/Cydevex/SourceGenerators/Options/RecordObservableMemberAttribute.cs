/*
 * Single-use, non-inherited marker for a class or struct that names a record type plus
 * member-generation settings.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute(
    Type recordType,
    string recordProperty = "CurrentValue",
    string generateMemberPrefix = "Internal",
    bool generateRecordProperty = false)
    : Attribute
{
    /// <summary>
    /// Required: the only constructor argument without a default.
    /// </summary>
    public Type RecordType => recordType;
    public string RecordProperty => recordProperty;
    public string GenerateMemberPrefix => generateMemberPrefix;
    /// <summary>
    /// Stays false unless set explicitly.
    /// </summary>
    public bool GenerateRecordProperty => generateRecordProperty;
}
