/*
 * Attribute storing four settings passed unchanged to its constructor: the required RecordType,
 * plus RecordProperty (default "CurrentValue"), GenerateMemberPrefix (default "Internal") and
 * GenerateRecordProperty (default false). It can be applied once to a class or struct, and derived
 * types do not inherit it.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

/// <summary>
/// Record(Options)クラスのインスタンスから ObservableProperty を生成するための属性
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
