/*
 * Attribute that stores only `FieldName`, defaulting to `_d`. It is allowed once per class or
 * struct and is not inherited.
 */
namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// IDisposableインターフェイスを実装したクラスを生成する。
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName { get; } = fieldName;
}
