/*
 * Attribute for one class or struct, not inherited, that records a field name defaulting to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute : System.Attribute
{
    public DisposableAttribute(string fieldName = "_d")
    {
        FieldName = fieldName;
    }

    public string FieldName { get; }
}
