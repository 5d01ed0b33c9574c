/*
 * Tags one class or struct, not passed on to subclasses, with a required record type plus a
 * property name ("CurrentValue"), a member prefix ("Internal") and a flag.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class RecordObservableMemberAttribute(
    Type recordType,
    string recordProperty = "CurrentValue",
    string generateMemberPrefix = "Internal",
    bool generateRecordProperty = false
)
    : Attribute
{
    public Type RecordType { get; } = recordType;
    public string RecordProperty { get; } = recordProperty;
    public string GenerateMemberPrefix { get; } = generateMemberPrefix;
    /// <summary>
    /// Stays false unless the attribute usage passes true explicitly.
    /// </summary>
    public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
