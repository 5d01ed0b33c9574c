/*
 * Declares an attribute for a class or struct that carries a field name, "_d" by default, allowed
 * once per type and not inherited.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName { get; } = fieldName;
}
