/*
 * Marks a class or struct, at most once and not inherited, with a field name defaulting to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute 
{
    public string FieldName { get; } = fieldName;
}
