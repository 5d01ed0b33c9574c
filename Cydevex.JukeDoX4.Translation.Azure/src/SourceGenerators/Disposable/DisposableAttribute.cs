using System;

namespace Cydevex.SourceGenerators.Disposable;

#nullable enable

/// <summary>
/// IDisposable 実装を生成する、ジェネレーターの為の属性を表します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
	/// <summary>
	/// ディスポーザーファイルド名。
	/// </summary>
	public string FieldName { get; } = fieldName;
}
