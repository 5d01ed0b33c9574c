/*
 * Attribute storing one setting, FieldName (default "_d"), unchanged from its constructor. It can
 * be applied once to a class or struct and is not inherited.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// IDisposableの実装を生成するための属性
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : Attribute
{
    public DisposableAttribute(string fieldName = "_d")
    {
        FieldName = fieldName;
    }

    public string FieldName { get; }
}
