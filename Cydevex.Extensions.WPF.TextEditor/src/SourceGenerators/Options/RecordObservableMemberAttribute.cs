/*
 * Declares an attribute for a class or struct that takes a record type and names a record property
 * ("CurrentValue") and a member prefix ("Internal"), and carries a flag that defaults to false. It
 * is allowed once per type and is not inherited.
 */
#nullable enable
using System;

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

    /// <summary>
    /// 代理用のプロパティを生成する
    /// </summary>
    public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
