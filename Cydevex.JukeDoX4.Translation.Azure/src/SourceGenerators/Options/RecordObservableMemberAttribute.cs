using System;

namespace Cydevex.SourceGenerators.Options;

#nullable enable

/// <summary>
/// Record を Observable にするメンバーの生成属性を表します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false) : Attribute
{
	/// <summary>
	/// 対象とするレコードの型。
	/// </summary>
	public Type RecordType { get; } = recordType;

	/// <summary>
	/// オプションプロパティの名前。
	/// </summary>
	public string RecordProperty { get; } = recordProperty;

	/// <summary>
	/// プロパティを生成する場合に使用する接頭語。
	/// </summary>
	public string GenerateMemberPrefix { get; } = generateMemberPrefix;

	/// <summary>
	/// プロパティを生成するかどうか。
	/// </summary>
	public bool GenerateRecordProperty { get; } = generateRecordProperty;
}
