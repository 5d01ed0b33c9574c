/*
 * Marks one class or struct, not inherited by subclasses, and records the field name it is given,
 * "_d" when none is passed.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

/// <summary>
/// IDisposableの実装を追加します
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
