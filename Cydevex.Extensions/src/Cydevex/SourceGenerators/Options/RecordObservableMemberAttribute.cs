namespace Cydevex.SourceGenerators.Options;

/// <summary>
/// Only one per class or struct, and derived types do not inherit it.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute : Attribute
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false)
    {
        // Defaults: the record property is "CurrentValue", generated members use the "Internal"
        // prefix, and no wrapper property is generated.
        RecordType = recordType;
        RecordProperty = recordProperty;
        GenerateMemberPrefix = generateMemberPrefix;
        GenerateRecordProperty = generateRecordProperty;
    }

    /// <summary>
    /// 記録クラスの型情報
    /// </summary>
    public Type RecordType { get; }

    /// <summary>
    /// 記録クラスで定義されている Property 名
    /// </summary>
    public string RecordProperty { get; }

    /// <summary>
    /// 生成するメンバーの Prefix
    /// </summary>
    public string GenerateMemberPrefix { get; }

    /// <summary>
    /// 記録クラスのメンバーをラップする Property を生成するかどうか
    /// </summary>
    public bool GenerateRecordProperty { get; }
}
