/*
 * Attribute placed at most once, not inherited, on a class or struct, that stores a field name,
 * "_d" unless given; AzureTranslator carries it and owns a field of that name.
 */
using System;

namespace Cydevex.SourceGenerators.Disposable;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
internal sealed class DisposableAttribute(string fieldName = "_d") : Attribute
{
    public string FieldName { get; } = fieldName;
}
