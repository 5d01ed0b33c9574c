/*
 * Attribute allowed once on a class or struct, not inherited, that names the field to be disposed,
 * defaulting to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : Attribute
{
    public DisposableAttribute(string fieldName = "_d")
    {
        FieldName = fieldName;
    }

    /// <summary>
    /// 破棄される可動長配列のフィールド名
    /// </summary>
    public string FieldName { get; }
}
