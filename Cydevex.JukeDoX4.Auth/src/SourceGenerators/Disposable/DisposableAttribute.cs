/*
 * Marks a class or struct for a source generator, recording a field name that defaults to "_d".
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName { get; } = fieldName;
}
