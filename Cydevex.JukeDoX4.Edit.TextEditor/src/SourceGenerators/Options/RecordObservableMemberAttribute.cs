/*
 * Attribute that stores generator settings for a record type. Only `recordType` is required; the
 * value property defaults to `CurrentValue`, the member prefix to `Internal`, and automatic record
 * properties to off. The constructor arguments are kept unchanged in read-only properties, and one
 * use per class or struct is allowed.
 */
namespace Cydevex.SourceGenerators.Options;

/// <summary>
/// オプションのIRecordファイルに対し、クラスを変更可能とするためのジェネレーターを制御する
/// </summary>
/// <param name="recordType">元となるRecordの型</param>
/// <param name="recordProperty">IRecordの値プロパティ名</param>
/// <param name="generateMemberPrefix">生成する変更通知プロパティへの付加名。SetProperties&lt;TOption, TRecord&gt;と対応を取る</param>
/// <param name="generateRecordProperty">変更通知の生成プロパティにIRecordのプロパティを自動で追加するかを制御する。trueの場合注入する属性や注記はIRecordのそれが使用される</param>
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
    public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
