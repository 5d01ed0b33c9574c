/*
 * An attribute, allowed once on a class or struct and not inherited, that carries a record type
 * and three settings. These are the record property to read the value from (default
 * "CurrentValue"), the prefix for generated member names (default "Internal"), and whether to
 * generate a property exposing the value (default false). Only recordType must be given.
 */
using System;

namespace Cydevex.SourceGenerators.Options;

/// <summary>
/// 動的に比較子の取得をおこなうことで記録した最新の値の参照と変更の通知をおこなうプロパティを実装します。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
#pragma warning disable CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
internal sealed class RecordObservableMemberAttribute : Attribute {
#pragma warning restore CA1019 // ジェネレータ属性には、属性のプロパティへのアクセスを提供する必要はありません
	/// <summary>
	/// オプションの変更メッセージを受け取るために使用するレコード型を参照します。
	/// </summary>
	public Type RecordType { get; }

	/// <summary>
	/// オプションの変更メッセージの中から値を取得するために使用するレコードのプロパティを参照します。
	/// </summary>
	public string RecordProperty { get; }

	/// <summary>
	/// プロパティと記録するメンバーのプロパティ名の先頭に挿入する名称を参照します。
	/// </summary>
	public string GenerateMemberPrefix { get; }

	/// <summary>
	/// オプションの値を公開するプロパティを定義するかどうかを参照します。
	/// </summary>
	public bool GenerateRecordProperty { get; }

	/// <summary>
	/// インスタンスを初期化します。
	/// </summary>
	/// <param name="recordType">オプションの変更メッセージを受け取るために使用するレコード型を指定します。</param>
	/// <param name="recordProperty">オプションの変更メッセージの中から値を取得するために使用するレコードのプロパティを指定します。</param>
	/// <param name="generateMemberPrefix">プロパティと記録するメンバーのプロパティ名の先頭に挿入する名称を指定します。</param>
	/// <param name="generateRecordProperty">オプションの値を公開するプロパティを定義するかどうかを指定します。</param>
	public RecordObservableMemberAttribute(Type recordType, string recordProperty = "CurrentValue", string generateMemberPrefix = "Internal", bool generateRecordProperty = false) {
		// Each argument is stored as passed, with no validation, so any type or name is accepted
		// here.
		RecordType = recordType;
		RecordProperty = recordProperty;
		GenerateMemberPrefix = generateMemberPrefix;
		GenerateRecordProperty = generateRecordProperty;
	}
}
