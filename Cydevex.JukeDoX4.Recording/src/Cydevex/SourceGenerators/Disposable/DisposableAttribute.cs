/*
 * Marks one class or struct, not passed on to subclasses, with a field name that defaults to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
sealed class DisposableAttribute(
    string fieldName = "_d"
)
    : Attribute
{
    public string FieldName { get; } = fieldName;
}
