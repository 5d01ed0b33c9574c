/*
 * Attribute for classes and structs, allowed once per type and not inherited, that carries a field
 * name which defaults to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// 指定した型に IDisposable のための実装を作成する。
/// </summary>
[global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : global::System.Attribute
{
    public DisposableAttribute(string fieldName = "_d")
    {
        this.FieldName = fieldName;
    }

    public string FieldName { get; }
}
